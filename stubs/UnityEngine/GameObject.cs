// Stand-in for UnityEngine.GameObject (Unity engine API, not available here): name, tag, layer, active state, components and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal SceneData m_Scene; // set on root objects only
        bool m_ActiveSelf = true;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, SceneManager.SceneForNewObject()) { }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (scene != null)
                scene.m_Roots.Add(this);
            m_Scene = scene;
        }

        // Stand-in only: a GameObject outside every scene, as a prefab asset is: no message runs on it, and
        // Instantiate makes live copies. Parent its children to it before adding their components.
        public static GameObject CreatePrefab(string name) => new GameObject(name, null);

        internal GameObject Root => transform.Root.gameObject;
        internal SceneData RootScene => Root.m_Scene;
        public Scene scene => new Scene(RootScene);

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Messages run only on objects active in a loaded scene.
        internal bool IsLive
        {
            get
            {
                if (IsDestroyed || !activeInHierarchy)
                    return false;
                SceneData s = RootScene;
                return s != null && s.m_Loaded;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || IsDestroyed)
                return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            if (!wasLive && IsLive)
                EngineLoop.Activate(this);
            else if (wasLive && !IsLive)
                EngineLoop.Deactivate(this);
        }

        internal void SetActiveRaw(bool value) => m_ActiveSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.RequiredType) == null)
                    AddComponent(r.RequiredType);
            Component c = AddComponentRaw(type);
            if (IsLive)
                EngineLoop.Wake(c);
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform existing)
                    return existing;
                RectTransform rt = new RectTransform();
                rt.TakeOver(transform);
                m_Components[m_Components.IndexOf(transform)] = rt;
                rt.gameObject = this;
                transform.m_Destroyed = true;
                transform = rt;
                return rt;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            m_Components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t)
                    result.Add(t);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default;
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.m_Children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Collect(this, includeInactive, c => { if (c is T t) result.Add(t); });
            return result.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            Collect(this, includeInactive, c => { if (type.IsInstanceOfType(c)) result.Add(c); });
            return result.ToArray();
        }

        static void Collect(GameObject go, bool includeInactive, Action<Component> add)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components)
                add(c);
            foreach (Transform child in go.transform.m_Children)
                Collect(child.gameObject, includeInactive, add);
        }

        /// <summary>
        /// A tag that matches nothing gives an empty array in this stub; Unity throws when the tag
        /// is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in SceneManager.AllGameObjects())
                if (go.activeInHierarchy && go.tag == tag)
                    result.Add(go);
            return result.ToArray();
        }
    }
}
