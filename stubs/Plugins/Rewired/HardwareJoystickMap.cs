// Stand-in for Rewired.Data.Mapping.HardwareJoystickMap (Rewired input library, not available here): a joystick model's asset, known by its Guid.
using System;
using UnityEngine;

namespace Rewired.Data.Mapping
{
    public class HardwareJoystickMap : ScriptableObject
    {
        public Guid Guid;
    }
}
