// Stand-in for UnityEngine.EventSystems (Unity engine API, not available here): the EventSystem keeps the selected UI object.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
    }

    public class BaseEventData
    {
        public readonly EventSystem eventSystem;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        // The last EventSystem enabled.
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { if (current == this) current = null; }

        /// <summary>
        /// This only stores the object and ignores the pointer data; Unity also sends deselect and
        /// select events to the old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
    }
}
