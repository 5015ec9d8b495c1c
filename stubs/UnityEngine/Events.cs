// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    // Listeners run over a copy, so a listener may add or remove listeners.
    public abstract class UnityEventList<D> : UnityEventBase where D : Delegate
    {
        protected readonly List<D> calls = new List<D>();
        public void AddListener(D call) { calls.Add(call); }
        /// <summary>
        /// Only the last matching entry is removed, so a listener added twice stays registered
        /// once; Unity's RemoveListener removes every matching runtime listener.
        /// </summary>
        public void RemoveListener(D call) { int i = calls.LastIndexOf(call); if (i >= 0) calls.RemoveAt(i); }
        public override void RemoveAllListeners() { calls.Clear(); }
        protected D[] Snapshot() => calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventList<UnityAction>
    {
        public void Invoke() { foreach (var c in Snapshot()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventList<UnityAction<T0>>
    {
        public void Invoke(T0 a) { foreach (var c in Snapshot()) c(a); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventList<UnityAction<T0, T1>>
    {
        public void Invoke(T0 a, T1 b) { foreach (var c in Snapshot()) c(a, b); }
    }
}
