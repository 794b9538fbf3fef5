// Stand-in for Rewired.ActionElementMap (Rewired input library, not available here): one controller element mapped to an action.
namespace Rewired
{
    public enum AxisRange
    {
        Full,
        Positive,
        Negative
    }

    public sealed class ActionElementMap
    {
        internal ActionElementMap(int actionId, string elementIdentifierName, AxisRange axisRange)
        {
            this.actionId = actionId;
            this.elementIdentifierName = elementIdentifierName;
            this.axisRange = axisRange;
        }

        public int actionId { get; }
        public string elementIdentifierName { get; }
        public AxisRange axisRange { get; }
    }

    /// <summary>The controller element (and its range) a map points at, as a template looks it up.</summary>
    public struct ControllerElementTarget
    {
        public ControllerElementTarget(string elementIdentifierName, AxisRange axisRange)
        {
            this.elementIdentifierName = elementIdentifierName;
            this.axisRange = axisRange;
        }

        public string elementIdentifierName { get; }
        public AxisRange axisRange { get; }

        public static explicit operator ControllerElementTarget(ActionElementMap map)
        {
            return new ControllerElementTarget(map.elementIdentifierName, map.axisRange);
        }
    }
}
