// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine API, not available here): enabled, Invoke by name, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool m_Awoken, m_Started, m_EnabledNow;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>
        /// With no GameObject the object's own name is used here, while in Unity a component's name
        /// is always its GameObject's name.
        /// </summary>
        public override string name { get => gameObject is null ? base.name : gameObject.name; set => gameObject.name = value; }

        internal virtual bool EnabledFlag => true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentsInChildren(type, includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        internal override bool EnabledFlag => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (!m_Awoken || gameObject == null || !gameObject.IsLive || IsDestroyed)
                    return;
                if (value)
                    EngineLoop.EnableNow(this);
                else
                    EngineLoop.DisableNow(this);
            }
        }

        public bool isActiveAndEnabled => m_EnabledNow;

        internal void SetEnabledRaw(bool value) => m_Enabled = value;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvokes(this, methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = EngineLoop.CallByName(this, methodName) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name + ".");
                return null;
            }
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Coroutine.Stop(this, c => c == routine);
        public void StopCoroutine(string methodName) => Coroutine.Stop(this, c => c.m_MethodName == methodName);
        public void StopAllCoroutines() => Coroutine.Stop(this, c => true);
    }
}
