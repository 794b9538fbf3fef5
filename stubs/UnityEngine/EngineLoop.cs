// Stand-in for Unity's player loop (Unity engine API, not available here): the host calls RunFrame each frame and Reset between tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        sealed class Messages
        {
            /// <summary>
            /// Only these seven messages are looked up and sent; Unity also sends others, such as
            /// FixedUpdate.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        }

        sealed class PendingInvoke
        {
            public MonoBehaviour Target;
            public string Name;
            public double Due;
        }

        /// <summary>
        /// Every frame counts exactly 1/60 of a second, whatever the time scale does to game time;
        /// in Unity a frame lasts as long as it really takes.
        /// </summary>
        const double FrameSeconds = 1.0 / 60.0;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo> s_ByName = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Component> s_Updating = new List<Component>();
        static readonly List<Component> s_StartQueue = new List<Component>();
        static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static readonly List<(Object obj, double due)> s_Destroys = new List<(Object, double)>();
        static double s_GameTime, s_RealTime, s_FixedTime;

        internal static int Generation;
        internal static double GameTime => s_GameTime;

        // Exceptions thrown by the game's code inside messages, coroutines, invokes and animation events (the
        // first 1000): Unity logs them and goes on, and so does this loop.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void RunFrame()
        {
            Time.frameCount++;
            s_RealTime += FrameSeconds;
            double dt = FrameSeconds * Time.timeScale;
            s_GameTime += dt;
            // realtimeSinceStartup is the frame count times 1/60 here, not wall-clock time as in
            // Unity.
            Time.realtimeSinceStartup = (float)s_RealTime;
            // smoothDeltaTime is set equal to deltaTime, whereas Unity smooths it over recent
            // frames.
            Time.deltaTime = Time.smoothDeltaTime = (float)dt;
            Time.time = (float)s_GameTime;
            // fixedTime is stepped forward in fixedDeltaTime amounts, but no FixedUpdate is called
            // on any step, while Unity calls FixedUpdate once per step.
            if (Time.fixedDeltaTime > 0f)
                while (s_FixedTime + Time.fixedDeltaTime <= s_GameTime + 1e-9)
                    s_FixedTime += Time.fixedDeltaTime;
            Time.fixedTime = (float)s_FixedTime;

            SceneManagement.SceneManager.RunPending();
            RunStarts();
            foreach (Component c in s_Updating.ToArray())
                if (c.m_EnabledNow && c.m_Started)
                    Send(c, MessagesOf(c).Update);
            Coroutine.ResumeAll(false);
            RunInvokes();
            Animator.AdvanceAll((float)dt, (float)FrameSeconds);
            foreach (Component c in s_Updating.ToArray())
                if (c.m_EnabledNow && c.m_Started)
                    Send(c, MessagesOf(c).LateUpdate);
            Coroutine.ResumeAll(true);
            RunDestroys();
        }

        public static void Reset()
        {
            Generation++;
            s_Updating.Clear();
            s_StartQueue.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            Coroutine.s_Running.Clear();
            Animator.s_Playing.Clear();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            s_GameTime = s_RealTime = s_FixedTime = 0;
            Exceptions.Clear();
        }

        internal static void Report(Exception e)
        {
            if (Exceptions.Count < 1000)
                Exceptions.Add(e);
            Debug.LogError(e);
        }

        internal static bool IsBaseType(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0)
                list.RemoveAt(i);
        }

        // The most derived method of that name that fits, public or private.
        internal static MethodInfo FindMethod(Type type, string name, Func<MethodInfo, bool> fits)
        {
            for (Type t = type; t != null && !IsBaseType(t); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && fits(m))
                        return m;
            return null;
        }

        static MethodInfo Parameterless(Type type, string name) => FindMethod(type, name, m => m.GetParameters().Length == 0);

        static Messages MessagesOf(Component c)
        {
            Type t = c.GetType();
            if (!s_Messages.TryGetValue(t, out Messages m))
            {
                m = new Messages
                {
                    Awake = Parameterless(t, "Awake"),
                    OnEnable = Parameterless(t, "OnEnable"),
                    Start = Parameterless(t, "Start"),
                    Update = Parameterless(t, "Update"),
                    LateUpdate = Parameterless(t, "LateUpdate"),
                    OnDisable = Parameterless(t, "OnDisable"),
                    OnDestroy = Parameterless(t, "OnDestroy"),
                };
                s_Messages[t] = m;
            }
            return m;
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        static void Send(Component c, MethodInfo m)
        {
            if (m != null)
                Call(c, m);
        }

        // Invoke and StartCoroutine by name: a parameterless method of the behaviour's class.
        internal static object CallByName(MonoBehaviour target, string name)
        {
            Type t = target.GetType();
            if (!s_ByName.TryGetValue((t, name), out MethodInfo m))
                s_ByName[(t, name)] = m = Parameterless(t, name);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + t.Name + "." + name + " couldn't be called.");
                return null;
            }
            return Call(target, m);
        }

        // The object has become active in a loaded scene: Awake and OnEnable of its components, then its children.
        internal static void Activate(GameObject go)
        {
            if (!go.IsLive)
                return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.IsLive)
                    return;
                if (!c.IsDestroyed && ReferenceEquals(c.gameObject, go))
                    Wake(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, MessagesOf(c).Awake);
            }
            if (c.EnabledFlag && !c.m_EnabledNow && !c.IsDestroyed && c.gameObject.IsLive)
                EnableNow(c);
        }

        internal static void EnableNow(Component c)
        {
            if (c.m_EnabledNow)
                return;
            c.m_EnabledNow = true;
            Messages m = MessagesOf(c);
            if (m.Update != null || m.LateUpdate != null)
                s_Updating.Add(c);
            if (!c.m_Started)
                s_StartQueue.Add(c);
            Send(c, m.OnEnable);
        }

        internal static void DisableNow(Component c)
        {
            if (!c.m_EnabledNow)
                return;
            c.m_EnabledNow = false;
            RemoveRef(s_Updating, c);
            Send(c, MessagesOf(c).OnDisable);
        }

        // The object has left the live set (deactivated, moved out, destroyed): OnDisable, and its coroutines
        // and pending invokes stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                DisableNow(c);
                if (c is MonoBehaviour mb)
                    StopAll(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        static void StopAll(MonoBehaviour mb)
        {
            Coroutine.Stop(mb, _ => true);
            CancelInvokes(mb, null);
        }

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                Component[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (Component c in batch)
                {
                    if (c.m_Started || !c.m_EnabledNow || c.IsDestroyed)
                        continue;
                    c.m_Started = true;
                    // A Start declared as an IEnumerator is only called here, which builds the
                    // iterator without running its body; Unity runs such a Start as a coroutine.
                    Send(c, MessagesOf(c).Start);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string name, float time)
        {
            s_Invokes.Add(new PendingInvoke { Target = target, Name = name, Due = s_GameTime + Math.Max(0f, time) });
        }

        internal static void CancelInvokes(MonoBehaviour target, string name)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Target, target) && (name == null || i.Name == name));
        }

        static void RunInvokes()
        {
            PendingInvoke[] due = s_Invokes.Where(i => i.Due <= s_GameTime + 1e-6).OrderBy(i => i.Due).ToArray();
            foreach (PendingInvoke i in due)
            {
                if (!s_Invokes.Remove(i))
                    continue;
                if (i.Target.gameObject.IsLive)
                    CallByName(i.Target, i.Name);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add((obj, s_GameTime + Math.Max(0f, delay)));
        }

        static void RunDestroys()
        {
            var due = s_Destroys.Where(d => d.due <= s_GameTime + 1e-6).ToArray();
            s_Destroys.RemoveAll(d => d.due <= s_GameTime + 1e-6);
            foreach (var d in due)
                DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.IsLive)
                    Deactivate(go);
                Transform t = go.transform;
                Transform parent = t.parent;
                if (parent is null)
                {
                    if (go.m_Scene != null)
                        RemoveRef(go.m_Scene.m_Roots, go);
                }
                else
                {
                    RemoveRef(parent.m_Children, t);
                }
                SendDestroy(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DisableNow(c);
                if (c is MonoBehaviour mb)
                    StopAll(mb);
                if (c.m_Awoken)
                    Send(c, MessagesOf(c).OnDestroy);
                RemoveRef(c.gameObject.m_Components, c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                    StopAll(mb);
                if (c.m_Awoken && !c.IsDestroyed)
                    Send(c, MessagesOf(c).OnDestroy);
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                SendDestroy(child.gameObject);
            go.m_Destroyed = true;
        }
    }
}
