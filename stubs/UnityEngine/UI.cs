// Stand-in for UnityEngine.UI (Unity engine API, not available here): Text, Image, Selectable and Button keep their state; Button.onClick runs on submit or click; Selectable finds its neighbour in a direction by position.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    // Without fonts a line ends only at '\n'.
    public class TextGenerator
    {
        readonly Text _Text;
        public TextGenerator(Text text) { _Text = text; }
        public IList<UILineInfo> lines
        {
            get
            {
                List<UILineInfo> result = new List<UILineInfo> { new UILineInfo { startCharIdx = 0 } };
                string t = _Text.text ?? "";
                for (int i = 0; i < t.Length; ++i)
                    if (t[i] == '\n')
                        result.Add(new UILineInfo { startCharIdx = i + 1 });
                return result;
            }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        /// <summary>
        /// A new generator is built on every access here, where Unity keeps one cached generator
        /// per Text.
        /// </summary>
        public TextGenerator cachedTextGenerator => new TextGenerator(this);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float _FillAmount = 1f;
        public float fillAmount { get => _FillAmount; set => _FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public virtual void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }

        public Selectable FindSelectableOnLeft() => FindSelectable(new Vector3(-1f, 0f, 0f));
        public Selectable FindSelectableOnRight() => FindSelectable(new Vector3(1f, 0f, 0f));
        public Selectable FindSelectableOnUp() => FindSelectable(new Vector3(0f, 1f, 0f));
        public Selectable FindSelectableOnDown() => FindSelectable(new Vector3(0f, -1f, 0f));

        // Automatic navigation: the active interactable Selectable that lies most nearly in that direction, by
        // position (the projection on the direction over the squared distance).
        public Selectable FindSelectable(Vector3 direction)
        {
            Selectable best = null;
            float bestScore = 0f;
            foreach (GameObject go in SceneManagement.SceneManager.AllGameObjects())
            {
                foreach (Selectable s in go.GetComponents<Selectable>())
                {
                    if (s == this || !s.interactable || !s.isActiveAndEnabled)
                        continue;
                    Vector3 v = s.transform.position - transform.position;
                    float dot = Vector3.Dot(direction, v);
                    if (dot > 0f && dot / v.sqrMagnitude > bestScore)
                    {
                        bestScore = dot / v.sqrMagnitude;
                        best = s;
                    }
                }
            }
            return best;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        void Press()
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
        /// <summary>
        /// Any pointer button presses the button here, while Unity's Button answers only the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }
}
