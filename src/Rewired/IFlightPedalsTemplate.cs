using UnityEngine;

namespace Rewired {
    /// <summary>
    /// Interface for the Flight Pedals controller template.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {

        /// <summary>
        /// Gets the left pedal interface for the element at runtime for accessing available actions or settings.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }
        /// <summary>
        /// Gets the right pedal interface for the element at runtime for accessing available actions or settings.
        /// </summary>
        IControllerTemplateAxis rightPedal { get; }
        /// <summary>
        /// Gets the slide interface for the element at runtime for accessing available actions or settings.
        /// </summary>
        IControllerTemplateAxis slide { get; }
    }
}
