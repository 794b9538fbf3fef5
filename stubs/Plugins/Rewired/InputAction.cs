// Stand-in for Rewired.InputAction (Rewired input library, not available here): one action of the input data.
namespace Rewired
{
    public sealed class InputAction
    {
        internal InputAction(int id, string name, string[] otherNames)
        {
            this.id = id;
            this.name = name;
            this.otherNames = otherNames;
        }

        public int id { get; }
        public string name { get; }

        /// <summary>The other names the game reads this action by (UI_Submit for UISubmit ...).</summary>
        public string[] otherNames { get; }
    }
}
