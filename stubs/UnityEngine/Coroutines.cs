// Engine stand-in: coroutines and yield instructions (null/number = next frame, WaitForSeconds in
// scaled game time, WaitForEndOfFrame, WWW, AsyncOperation, a nested Coroutine or IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Done from the start, so a coroutine yielding one resumes on the next step. A Unity
        /// AsyncOperation stays pending until its work finishes.
        /// </summary>
        public bool isDone { get; internal set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal IEnumerator m_routine;
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_resumeFrame;
        internal float m_resumeTime = -1f;
        internal object m_waitFor;
        internal bool m_endOfFrame;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static List<Coroutine> s_all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null (" + owner.name + ")");
                return Finished();
            }
            if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return Finished();
            }
            Coroutine c = new Coroutine();
            c.m_owner = owner;
            c.m_methodName = methodName;
            c.m_routine = routine;
            c.m_stack.Push(routine);
            s_all.Add(c);
            Advance(c);
            return c;
        }

        static Coroutine Finished()
        {
            Coroutine c = new Coroutine();
            c.m_done = true;
            return c;
        }

        internal static Coroutine StartByName(MonoBehaviour owner, string methodName, object value)
        {
            MethodInfo chosen = null;
            foreach (MethodInfo m in Messages.Find(owner.GetType(), methodName))
            {
                int n = m.GetParameters().Length;
                if (n == (value == null ? 0 : 1)) { chosen = m; break; }
                if (chosen == null) chosen = m;
            }
            if (chosen == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started! (" + owner.GetType().Name + ")");
                return Finished();
            }
            object[] args = null;
            ParameterInfo[] ps = chosen.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            object result = Messages.InvokeLogged(owner, chosen, args);
            IEnumerator routine = result as IEnumerator;
            if (routine == null) return Finished();
            return Start(owner, routine, methodName);
        }

        // Runs the coroutine to its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            c.m_waitFor = null;
            c.m_resumeTime = -1f;
            c.m_endOfFrame = false;
            c.m_resumeFrame = Time.frameCount + 1;
            while (true)
            {
                if (c.m_done) return;
                IEnumerator top = c.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    c.m_done = true;
                    return;
                }
                if (c.m_done) return;
                if (!moved)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { c.m_done = true; return; }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { c.m_stack.Push(nested); continue; }
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) { c.m_resumeTime = Time.time + ws.m_Seconds; return; }
                if (y is WaitForEndOfFrame) { c.m_endOfFrame = true; return; }
                if (y is Coroutine || y is WWW || y is AsyncOperation) { c.m_waitFor = y; return; }
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.m_waitFor != null)
            {
                Coroutine other = c.m_waitFor as Coroutine;
                if (other != null) return other.m_done;
                WWW www = c.m_waitFor as WWW;
                if (www != null) return www.isDone;
                AsyncOperation op = c.m_waitFor as AsyncOperation;
                if (op != null) return op.isDone;
                return true;
            }
            if (c.m_resumeTime >= 0f) return Time.time >= c.m_resumeTime;
            return Time.frameCount >= c.m_resumeFrame;
        }

        static bool OwnerAlive(Coroutine c)
        {
            MonoBehaviour o = c.m_owner;
            return !o.m_destroyed && o.m_gameObject != null && o.m_gameObject.activeInHierarchy;
        }

        internal static void Step()
        {
            foreach (Coroutine c in s_all.ToArray())
            {
                if (c.m_done) continue;
                if (!OwnerAlive(c)) { c.m_done = true; continue; }
                if (c.m_endOfFrame || !Ready(c)) continue;
                Advance(c);
            }
            s_all.RemoveAll(c => c.m_done);
        }

        internal static void EndOfFrame()
        {
            foreach (Coroutine c in s_all.ToArray())
            {
                if (c.m_done || !c.m_endOfFrame) continue;
                if (!OwnerAlive(c)) { c.m_done = true; continue; }
                Advance(c);
            }
            s_all.RemoveAll(c => c.m_done);
        }

        internal static void Stop(MonoBehaviour owner, string methodName, IEnumerator routine, Coroutine co)
        {
            foreach (Coroutine c in s_all)
            {
                if ((object)c.m_owner != owner || c.m_done) continue;
                if (co != null ? (object)c == co
                    : routine != null ? (object)c.m_routine == routine
                    : c.m_methodName == methodName)
                    c.m_done = true;
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_all)
                if ((object)c.m_owner == owner) c.m_done = true;
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_all) c.m_done = true;
            s_all.Clear();
        }
    }
}
