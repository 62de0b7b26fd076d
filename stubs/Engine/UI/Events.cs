// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                m_Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(d => d.Equals(call));
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        // Listeners whose target is a destroyed Object are skipped, as in Unity.
        protected IEnumerable<T> Calls<T>() where T : Delegate
        {
            foreach (Delegate d in m_Calls.ToArray())
            {
                if (d.Target is UnityEngine.Object o && o == null)
                {
                    continue;
                }
                yield return (T)d;
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (UnityAction a in Calls<UnityAction>())
            {
                a();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Calls<UnityAction<T0>>())
            {
                a(arg0);
            }
        }
    }
}
