// Stand-in for UnityEngine.MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Runs the first step at once; later steps in the frames after, as the yields say. Not started on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.Method(GetType(), methodName, 1) ?? Engine.Method(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = Engine.Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return e == null ? null : Start(e, methodName);
        }
        Coroutine Start(IEnumerator e, string name)
        {
            if (e == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy || !go.InScene || destroyed)
            {
                Debug.LogWarning("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = this, root = e, name = name, handle = new Coroutine() };
            r.stack.Push(e);
            Engine.routines.Add(r);
            r.Step();
            return r.handle;
        }
        public void StopCoroutine(string methodName) { Stop(r => r.name == methodName); }
        public void StopCoroutine(IEnumerator routine) { Stop(r => r.root == routine); }
        public void StopCoroutine(Coroutine routine) { Stop(r => r.handle == routine); }
        public void StopAllCoroutines() { Stop(r => true); }
        void Stop(Func<Routine, bool> which)
        {
            foreach (var r in Engine.routines.ToArray()) if (r.owner == this && !r.done && which(r)) r.Finish();
        }

        // By method name, on simulated time; a repeat keeps going until cancelled, the object deactivated or destroyed.
        public void Invoke(string methodName, float time) { Add(methodName, time, 0); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Add(methodName, time, Math.Max(repeatRate, 1e-4f)); }
        void Add(string name, float time, float rate)
        {
            Engine.invokes.Add(new Invocation { owner = this, name = name, due = Time.timeD + Math.Max(time, 0) + (time <= 0 ? 1e-5 : 0), rate = rate });
        }
        public void CancelInvoke() { foreach (var i in Engine.invokes) if (i.owner == this) i.cancelled = true; }
        public void CancelInvoke(string methodName) { foreach (var i in Engine.invokes) if (i.owner == this && i.name == methodName) i.cancelled = true; }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool done; internal Coroutine() { } }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Polled once a frame: the coroutine waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
}
