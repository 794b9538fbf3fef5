// Stand-in for Rewired.Integration.UnityUI.RewiredStandaloneInputModule (Rewired's UI input module, not available here): the UI actions of every player move the EventSystem's selection and submit to the selected object.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        // As Unity's module: a held direction moves again after the delay, then at this rate (unscaled time).
        private const float RepeatDelay = 0.5f;
        private const float ActionsPerSecond = 10f;

        private Vector2 _LastMove;
        private float _NextMoveTime;

        private void Update()
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem == null || eventSystem != EventSystem.current)
            {
                return;
            }
            Vector2 move = Vector2.zero;
            bool submit = false;
            foreach (Player p in ReInput.players.Players)
            {
                move += new Vector2(p.GetAxis("UIHorizontal"), p.GetAxis("UIVertical"));
                submit |= p.GetButtonDown("UISubmit");
            }
            GameObject selected = eventSystem.currentSelectedGameObject;
            if (selected == null || !selected.activeInHierarchy)
            {
                _LastMove = move;
                return;
            }
            if (!Move(eventSystem, selected, move) && submit)
            {
                foreach (ISubmitHandler handler in selected.GetComponents<ISubmitHandler>())
                {
                    handler.OnSubmit(new BaseEventData(eventSystem));
                }
            }
        }

        // The larger axis picks the direction; a new press moves at once, a held one after the repeat times.
        private bool Move(EventSystem eventSystem, GameObject selected, Vector2 move)
        {
            Vector2 last = _LastMove;
            _LastMove = move;
            if (move == Vector2.zero)
            {
                return false;
            }
            float now = Time.realtimeSinceStartup;
            bool changed = Mathf.Sign(move.x) != Mathf.Sign(last.x) || Mathf.Sign(move.y) != Mathf.Sign(last.y) || last == Vector2.zero;
            if (!changed && now < _NextMoveTime)
            {
                return false;
            }
            _NextMoveTime = now + (changed ? RepeatDelay : 1f / ActionsPerSecond);
            Selectable from = selected.GetComponent<Selectable>();
            if (from == null)
            {
                return false;
            }
            Selectable to = Mathf.Abs(move.x) > Mathf.Abs(move.y)
                ? (move.x > 0f ? from.FindSelectableOnRight() : from.FindSelectableOnLeft())
                : (move.y > 0f ? from.FindSelectableOnUp() : from.FindSelectableOnDown());
            if (to != null)
            {
                eventSystem.SetSelectedGameObject(to.gameObject);
            }
            return true;
        }
    }
}
