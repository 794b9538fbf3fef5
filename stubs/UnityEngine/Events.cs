// Stand-in for UnityEngine.Events (Unity engine API, not available here): UnityEvent calls its listeners in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _Listeners.Add(call);
        public void RemoveListener(UnityAction call) => _Listeners.Remove(call);
        public void RemoveAllListeners() => _Listeners.Clear();
        public void Invoke()
        {
            foreach (UnityAction a in _Listeners.ToArray())
                a();
        }
    }
}
