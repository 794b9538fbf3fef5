using UnityEngine;

namespace Rewired.Integration.UnityUI {
    /// <summary>
    /// Identifies what type of event type was sent to uGUI
    /// </summary>
    public enum PointerEventType {
        /// <summary>
        /// Mouse is 0, the default value of this enum.
        /// </summary>
        Mouse,
        Touch,
    }
}
