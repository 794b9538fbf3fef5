// Stand-in for UnityEngine.Animator, AnimatorStateInfo and AnimationEvent (Unity engine API, not available here): states and events from a data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string stringParameter = "";
        public int intParameter;
        public float floatParameter;
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class Animator : Behaviour
    {
#pragma warning disable CS0649 // set by the JSON reader
        sealed class DataFile { public List<ControllerData> animators = new List<ControllerData>(); }
        sealed class ControllerData { public string name = ""; public List<StateData> states = new List<StateData>(); }
        sealed class StateData
        {
            public string name = "";
            public float length = 1f;
            public bool loop;
            public List<EventData> events = new List<EventData>();
            public int hash;
        }
        sealed class EventData
        {
            public float time;
            public string function = "";
            public string stringParameter = "";
            public int intParameter;
            public float floatParameter;
        }
#pragma warning restore CS0649

        static readonly Dictionary<string, ControllerData> s_Controllers = new Dictionary<string, ControllerData>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Receivers = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<string> s_Unreceived = new HashSet<string>();
        static readonly StateData s_Missing = new StateData();
        internal static readonly List<Animator> s_Playing = new List<Animator>();

        // Set by whoever builds the object; empty means the GameObject's name.
        public string controllerName = "";
        // Set in Unity's editor; UI animators that play while the game is paused use UnscaledTime.
        public AnimatorUpdateMode updateMode;

        [NonSerialized] float m_Speed = 1f;
        [NonSerialized] ControllerData m_Controller;
        [NonSerialized] StateData m_State = s_Missing;
        [NonSerialized] int m_StateHash;
        [NonSerialized] double m_Time;
        [NonSerialized] bool m_HasState, m_Fresh;
        [NonSerialized] int m_Serial;

        public float speed { get => m_Speed; set => m_Speed = value; }
        // Stand-in only: the current state's name, for the host's screen.
        public string CurrentStateName => m_HasState ? (m_State.name.Length > 0 ? m_State.name : "#" + m_StateHash) : "";

        // FNV-1a over the UTF-8 bytes of the name.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
                h = (h ^ b) * 16777619;
            return unchecked((int)h);
        }

        // Stand-in only: reads {"animators":[{"name","states":[{"name","length","loop","events":[{"time",
        // "function","stringParameter","intParameter","floatParameter"}]}]}]}. The first state is the default one.
        public static void LoadAnimationData(string path)
        {
            DataFile file = JsonSerializer.Deserialize<DataFile>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
            foreach (ControllerData c in file.animators)
            {
                foreach (StateData s in c.states)
                {
                    s.hash = StringToHash(s.name);
                    s.events.Sort((a, b) => a.time.CompareTo(b.time));
                }
                s_Controllers[c.name] = c;
            }
        }

        ControllerData Controller
        {
            get
            {
                if (m_Controller == null)
                {
                    string name = string.IsNullOrEmpty(controllerName) ? gameObject.name.Replace("(Clone)", "").Trim() : controllerName;
                    s_Controllers.TryGetValue(name, out m_Controller);
                }
                return m_Controller;
            }
        }

        // As in Unity, normalizedTime float.NegativeInfinity keeps a state that already plays where it is.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>
        /// Here layer is ignored, as is layerIndex in GetCurrentAnimatorStateInfo and HasState,
        /// because each animator keeps a single state, while Unity keeps a state for each layer of
        /// the controller.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!gameObject.activeInHierarchy)
                return;
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (m_HasState && stateNameHash == m_StateHash)
                    return;
                normalizedTime = 0f;
            }
            SetState(stateNameHash, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            return new AnimatorStateInfo { shortNameHash = m_StateHash, normalizedTime = (float)(m_Time / Length) };
        }

        public bool HasState(int layerIndex, int stateID)
        {
            ControllerData c = Controller;
            return c != null && c.states.Exists(s => s.hash == stateID);
        }

        double Length => m_State.length > 0f ? m_State.length : 1.0;

        void SetState(int hash, float normalizedTime)
        {
            ControllerData c = Controller;
            // An unknown hash is still taken as the current state here and plays as an empty
            // one-second state with no events, while Unity warns that the state could not be
            // found.
            m_State = (c == null ? null : c.states.Find(s => s.hash == hash)) ?? s_Missing;
            m_StateHash = hash;
            m_Time = normalizedTime * Length;
            m_HasState = true;
            m_Fresh = true;
            m_Serial++;
        }

        void EnsureState()
        {
            if (m_HasState)
                return;
            ControllerData c = Controller;
            if (c != null && c.states.Count > 0)
                SetState(c.states[0].hash, 0f);
        }

        // Unity's Animator goes back to its default state when it is disabled.
        void OnEnable()
        {
            s_Playing.Add(this);
            EnsureState();
        }

        void OnDisable()
        {
            EngineLoop.RemoveRef(s_Playing, this);
            m_HasState = false;
            m_StateHash = 0;
            m_Time = 0;
            m_State = s_Missing;
        }

        internal static void AdvanceAll(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Animator a in s_Playing.ToArray())
                if (a.m_EnabledNow)
                    a.Advance(a.updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime);
        }

        // Events whose time the state's playback passes in this step fire, once per loop for looping states.
        void Advance(float deltaTime)
        {
            EnsureState();
            // A negative speed stops playback here, because the step is clamped at zero, while
            // Unity plays the animation backwards for a negative speed.
            double t0 = m_Time, t1 = m_Time + Math.Max(0f, deltaTime * m_Speed);
            bool fresh = m_Fresh;
            m_Time = t1;
            m_Fresh = false;
            StateData state = m_State;
            if (state.events.Count == 0 || (t1 <= t0 && !fresh))
                return;
            int serial = m_Serial;
            double length = Length;
            long first = state.loop ? (long)Math.Floor(t0 / length) : 0;
            long last = state.loop ? (long)Math.Floor(t1 / length) : 0;
            for (long k = first; k <= last; ++k)
            {
                foreach (EventData e in state.events)
                {
                    double at = k * length + e.time;
                    if ((at > t0 || (fresh && at >= t0 - 1e-6)) && at <= t1 + 1e-6)
                    {
                        Fire(e);
                        if (serial != m_Serial || !m_EnabledNow)
                            return;
                    }
                }
            }
        }

        void Fire(EventData e)
        {
            bool received = false;
            foreach (Component c in gameObject.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.IsDestroyed)
                    continue;
                MethodInfo m = Receiver(c.GetType(), e.function);
                if (m == null)
                    continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object arg = null;
                if (ps.Length == 1)
                {
                    Type t = ps[0].ParameterType;
                    if (t == typeof(AnimationEvent))
                        arg = new AnimationEvent { stringParameter = e.stringParameter, intParameter = e.intParameter, floatParameter = e.floatParameter };
                    else if (t == typeof(string))
                        arg = e.stringParameter;
                    else if (t == typeof(int))
                        arg = e.intParameter;
                    else
                        arg = e.floatParameter;
                }
                EngineLoop.Call(c, m, ps.Length == 1 ? new[] { arg } : null);
            }
            // Unity logs an error for each event that has no receiver, while this stub only warns,
            // and only the first time a function name goes unreceived in the whole run.
            if (!received && s_Unreceived.Add(e.function))
                Debug.LogWarning("AnimationEvent '" + e.function + "' on animator '" + gameObject.name + "' has no receiver.");
        }

        static MethodInfo Receiver(Type type, string name)
        {
            if (!s_Receivers.TryGetValue((type, name), out MethodInfo m))
            {
                m = EngineLoop.FindMethod(type, name, mi =>
                {
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length == 0)
                        return true;
                    Type t = ps.Length == 1 ? ps[0].ParameterType : null;
                    return t == typeof(AnimationEvent) || t == typeof(string) || t == typeof(int) || t == typeof(float);
                });
                s_Receivers[(type, name)] = m;
            }
            return m;
        }
    }
}
