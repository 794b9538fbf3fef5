// Stand-in for Rewired's controller template interfaces (Rewired input library, not available here): what ShowControllerGlyph and src/Rewired use.
using System.Collections.Generic;

namespace Rewired
{
    public interface IControllerTemplate
    {
        /// <summary>Adds the template elements that the controller element maps to; returns how many.</summary>
        int GetElementTargets(ControllerElementTarget target, IList<ControllerTemplateElementTarget> results);
    }

    public interface IControllerTemplateElement
    {
        string descriptiveName { get; }
    }

    public interface IControllerTemplateAxis : IControllerTemplateElement
    {
    }

    public struct ControllerTemplateElementTarget
    {
        public ControllerTemplateElementTarget(IControllerTemplateElement element)
        {
            this.element = element;
        }

        public IControllerTemplateElement element { get; }
    }
}
