// Stand-in for Rewired.Controller and Rewired.Joystick (Rewired input library, not available here): the keyboard and mouse; no joystick is plugged in.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public class Controller
    {
        internal Controller(ControllerType type)
        {
            this.type = type;
        }

        public ControllerType type { get; }

        /// <summary>Keyboard and mouse have no template.</summary>
        public IList<IControllerTemplate> Templates { get; } = new IControllerTemplate[0];
        public int templateCount => Templates.Count;
    }

    public sealed class Joystick : Controller
    {
        internal Joystick(Guid hardwareTypeGuid) : base(ControllerType.Joystick)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        public Guid hardwareTypeGuid { get; }
    }
}
