// Stand-in for Unity's Coroutine, WaitForSeconds, WaitForEndOfFrame and AsyncOperation (Unity engine API, not available here), resumed by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        object m_Wait;
        int m_WaitFrame;
        double m_WaitUntil;
        internal bool m_Done;

        Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.IsLive)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            s_Running.Add(co);
            co.Step();
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_Running)
                if (co.m_Owner == (object)owner && which(co))
                    co.m_Done = true;
            s_Running.RemoveAll(c => c.m_Done);
        }

        // endOfFrame: the pass after LateUpdate, where WaitForEndOfFrame resumes; else the pass after Update.
        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && co.IsReady(endOfFrame))
                    co.Step();
            s_Running.RemoveAll(c => c.m_Done);
        }

        bool IsReady(bool endOfFrame)
        {
            if (m_Owner.IsDestroyed)
            {
                m_Done = true;
                return false;
            }
            if (m_Wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || Time.frameCount <= m_WaitFrame)
                return false;
            switch (m_Wait)
            {
                case WaitForSeconds _: return EngineLoop.GameTime + 1e-6 >= m_WaitUntil;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.m_Done;
                default: return true;
            }
        }

        // Runs the routine to its next yield; a yielded IEnumerator runs inside it to its end first.
        void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    m_Done = true;
                    return;
                }
                if (m_Done)
                    return;
                if (!more)
                {
                    m_Stack.Pop();
                    m_Done = m_Stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = current;
                m_WaitFrame = Time.frameCount;
                if (current is WaitForSeconds w)
                    m_WaitUntil = EngineLoop.GameTime + w.m_Seconds;
                return;
            }
        }
    }
}
