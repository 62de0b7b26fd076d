// Stand-in for Unity's coroutines and yield instructions (Coroutine, WaitFor*, CustomYieldInstruction, AsyncOperation, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, Fixed, EndOfFrame, Custom, Async, Child }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal bool m_Finished;
        internal Wait m_Wait;
        internal int m_WaitFrame;
        internal long m_WaitTick;
        internal double m_WaitUntil;
        internal object m_WaitObject;
        internal Coroutine m_Child;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            // The deadline is fixed at construction here, so setting waitTime later or reusing the
            // object changes nothing; Unity starts the wait from waitTime when first polled and
            // restarts it after it ends.
            m_Until = Engine.s_Unscaled + time;
        }

        public override bool keepWaiting { get { return Engine.s_Unscaled + 1e-4 < m_Until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal bool m_Advancing;

        public bool isDone { get { return m_IsDone; } }

        public float progress
        {
            get
            {
                float p = m_Progress;
                // In this stub each read of progress raises it by 0.02 toward 0.9 while advancing;
                // in Unity, reading never changes it and the load itself sets the value.
                if (m_Advancing && !m_IsDone && m_Progress < 0.9f) m_Progress = Math.Min(0.9f, m_Progress + 0.02f);
                return p;
            }
        }

        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Only stored in this stub; Unity uses priority to order pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        /// <summary>
        /// In this stub a handler added after Complete is never called; Unity calls a handler added
        /// to a finished operation straight away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        public AsyncOperation() { }

        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            m_Progress = 1f;
            var c = completed;
            if (c != null) c(this);
        }

        internal static AsyncOperation Done()
        {
            var op = new AsyncOperation();
            op.m_IsDone = true;
            op.m_Progress = 1f;
            return op;
        }
    }

    internal static class CoroutineRunner
    {
        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void Clear()
        {
            foreach (var c in s_Running) c.m_Done = true;
            s_Running.Clear();
            s_Invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            return StartInternal(owner, routine, methodName);
        }

        static Coroutine StartInternal(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                bool more;
                try
                {
                    more = c.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                if (!SetWait(c, c.m_Routine.Current)) return;
            }
        }

        static bool SetWait(Coroutine c, object y)
        {
            c.m_WaitFrame = Time.frameCount;
            c.m_WaitTick = Engine.s_Tick;
            c.m_WaitObject = y;
            c.m_Child = null;
            if (y is WaitForSeconds)
            {
                c.m_Wait = Coroutine.Wait.Seconds;
                c.m_WaitUntil = Engine.s_Time + ((WaitForSeconds)y).m_Seconds;
            }
            else if (y is WaitForFixedUpdate) c.m_Wait = Coroutine.Wait.Fixed;
            else if (y is WaitForEndOfFrame) c.m_Wait = Coroutine.Wait.EndOfFrame;
            else if (y is AsyncOperation) c.m_Wait = Coroutine.Wait.Async;
            else if (y is Coroutine)
            {
                var other = (Coroutine)y;
                if (other.m_Done) return true;
                other.m_Waiters.Add(c);
                c.m_Child = other;
                c.m_Wait = Coroutine.Wait.Child;
            }
            else if (y is CustomYieldInstruction)
            {
                if (!KeepWaiting(c, (CustomYieldInstruction)y)) return !c.m_Done;
                c.m_Wait = Coroutine.Wait.Custom;
            }
            else if (y is IEnumerator)
            {
                var child = StartInternal(c.m_Owner, (IEnumerator)y, null);
                if (c.m_Done) return false;
                if (child.m_Done) return true;
                child.m_Waiters.Add(c);
                c.m_Child = child;
                c.m_Wait = Coroutine.Wait.Child;
            }
            else c.m_Wait = Coroutine.Wait.Frame;
            return false;
        }

        static bool KeepWaiting(Coroutine c, CustomYieldInstruction y)
        {
            try
            {
                return y.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.m_Done = true;
                return false;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Finished = true;
            foreach (var w in c.m_Waiters.ToArray())
            {
                if (w.m_Done || w.m_Wait != Coroutine.Wait.Child || w.m_Child != c) continue;
                w.m_Wait = Coroutine.Wait.None;
                w.m_Child = null;
                Advance(w);
            }
            c.m_Waiters.Clear();
        }

        internal static void Pass(Coroutine.Wait kind)
        {
            if (s_Running.Count == 0) return;
            int frame = Time.frameCount;
            foreach (var c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_Wait != kind) continue;
                bool ready;
                switch (kind)
                {
                    case Coroutine.Wait.Frame: ready = frame > c.m_WaitFrame; break;
                    case Coroutine.Wait.Seconds: ready = frame > c.m_WaitFrame && Engine.s_Time + 1e-4 >= c.m_WaitUntil; break;
                    case Coroutine.Wait.Async: ready = frame > c.m_WaitFrame && ((AsyncOperation)c.m_WaitObject).isDone; break;
                    case Coroutine.Wait.Custom: ready = frame > c.m_WaitFrame && !KeepWaiting(c, (CustomYieldInstruction)c.m_WaitObject); break;
                    default: ready = Engine.s_Tick > c.m_WaitTick; break;
                }
                if (!ready || c.m_Done) continue;
                c.m_Wait = Coroutine.Wait.None;
                Advance(c);
            }
        }

        internal static void Compact()
        {
            s_Running.RemoveAll(c => c.m_Done);
            s_Invokes.RemoveAll(i => i.cancelled);
        }

        static void StopOne(Coroutine c)
        {
            if (c == null || c.m_Done) return;
            c.m_Done = true;
            if (c.m_Child != null && c.m_Child.m_MethodName == null && c.m_Child.m_Waiters.Count == 1) StopOne(c.m_Child);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner)) StopOne(routine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in s_Running) if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && ReferenceEquals(c.m_Routine, routine)) StopOne(c);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var c in s_Running) if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && c.m_MethodName == methodName) StopOne(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_Running) if (ReferenceEquals(c.m_Owner, owner)) c.m_Done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Engine.s_Time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var i in s_Invokes) if (ReferenceEquals(i.owner, owner) && (method == null || i.method == method)) i.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (var i in s_Invokes) if (!i.cancelled && ReferenceEquals(i.owner, owner) && (method == null || i.method == method)) return true;
            return false;
        }

        internal static void RunInvokes()
        {
            if (s_Invokes.Count == 0) return;
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.cancelled || Engine.s_Time + 1e-4 < i.due) continue;
                if (i.owner.m_Destroyed)
                {
                    i.cancelled = true;
                    continue;
                }
                if (i.repeat > 0f) i.due += Math.Max(i.repeat, 1e-3);
                else i.cancelled = true;
                var m = Engine.FindMethod(i.owner.GetType(), i.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Engine.Invoke(i.owner, m, null);
            }
        }
    }
}
