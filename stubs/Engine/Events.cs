// Stand-in for the engine's UnityEvent (UnityEngine.Events): listeners added at run time, and the
// persistent ones that a scene file wires (added by the host's scene code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<(Delegate call, bool persistent)> m_calls = new List<(Delegate, bool)>();
        public int GetPersistentEventCount() => m_calls.Count(c => c.persistent);
        protected void Add(Delegate call, bool persistent) => m_calls.Add((call, persistent));
        protected void Remove(Delegate call) => m_calls.RemoveAll(c => c.call.Equals(call) && !c.persistent);
        protected void InvokeAll(params object[] args)
        {
            // Calls run in the order they were added, with persistent and run-time listeners
            // mixed; Unity runs every persistent listener before any run-time one.
            foreach (var (call, _) in m_calls.ToArray())
            {
                try { call.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
        internal UnityEventBase Clone()
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.m_calls.AddRange(m_calls);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call, false);
        public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>Host side: the wiring a scene file holds for this event.</summary>
        public void AddPersistentListener(UnityAction call) => Add(call, true);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call, false);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void AddPersistentListener(UnityAction<T0> call) => Add(call, true);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}
