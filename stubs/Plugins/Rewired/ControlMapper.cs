// Stand-in for Rewired.UI.ControlMapper.ControlMapper (Rewired's remapping screen, not available here): opens, closes on UI cancel and raises its events.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public event Action onScreenOpened;
        public event Action onScreenClosed;
        // Nothing here opens a popup or polls for a new binding, so these are never raised.
#pragma warning disable CS0067
        public event Action onPopupWindowOpened;
        public event Action onPopupWindowClosed;
        public event Action onInputPollingStarted;
        public event Action onInputPollingEnded;
#pragma warning restore CS0067

        public bool isOpen { get; private set; }

        public void Open()
        {
            if (isOpen)
            {
                return;
            }
            isOpen = true;
            onScreenOpened?.Invoke();
        }

        /// <summary>The bindings cannot be changed here, so there is nothing to save.</summary>
        public void Close(bool save)
        {
            if (!isOpen)
            {
                return;
            }
            isOpen = false;
            onScreenClosed?.Invoke();
        }

        private void Update()
        {
            if (!isOpen)
            {
                return;
            }
            foreach (Player p in ReInput.players.Players)
            {
                if (p.GetButtonDown("UICancel"))
                {
                    Close(true);
                    return;
                }
            }
        }
    }
}
