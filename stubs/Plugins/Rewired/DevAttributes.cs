// Stand-in for Rewired.Dev attributes (Rewired input library, not available here): they tag the constants of src/RewiredConsts.
using System;

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfo : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfo : Attribute
    {
        public string friendlyName;
    }
}
