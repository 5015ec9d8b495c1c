// Stand-in for DOTween's core (DG.Tweening): Tween, Tweener, Sequence, eases and the tween manager, run on the engine's simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, OutQuart, InOutQuart, InBack, OutBack }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, pos;
        // The frame it was made in: its time is counted in whole frames of the engine's clock, as waits are.
        internal readonly int born = Time.frameCount;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool active = true, started, playedOnce, complete, locked;
        internal Sequence parent;
        internal TweenCallback onPlay, onStart, onComplete;

        internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
        internal abstract bool Startup();
        // Shows the tween at a position inside one loop cycle; rewinding marks a jump back to the start.
        internal abstract void Render(float at, bool rewinding);

        internal static bool Gone(object t)
        {
            return t is UnityEngine.Object o && o == null || t is Component c && c.gameObject == null;
        }

        internal void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween callback error: " + e); }
        }

        int Cycle(float p)
        {
            if (duration <= 0) return 0;
            return (int)Math.Min(p / duration, loops < 0 ? int.MaxValue : loops - 1);
        }

        float Map(float local, int cycle)
        {
            return loopType == LoopType.Yoyo && cycle % 2 == 1 ? duration - local : local;
        }

        // Moves the tween to a position on its whole timeline (all loops), firing its callbacks.
        internal void Goto(float to)
        {
            if (!started)
            {
                started = locked = true;
                if (!Startup()) { if (parent == null) DoKill(false); return; }
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                if (active) Fire(onPlay);
                if (!active) return;
            }
            to = Math.Max(0, Math.Min(to, Full));
            int pc = Cycle(pos), c = Cycle(to);
            if (c > pc)
            {
                Render(Map(duration, pc), false);
                if (loopType == LoopType.Restart) Render(0, true);
            }
            bool back = to < pos;
            Render(Map(to - c * duration, c), back && to <= 0);
            pos = to;
            bool was = complete;
            complete = to >= Full;
            if (complete && !was) Fire(onComplete);
        }

        internal void Tick()
        {
            locked = true;
            if (Gone(target)) { DoKill(false); return; }
            // With the waits' tolerance, so a tween and a wait of the same length end in the same frame.
            double t = (Time.frameCount - born) * (double)Time.deltaTime + 1e-6 - delay;
            if (t < 0) return;
            Goto((float)t);
            if (complete) DoKill(false);
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && loops >= 0 && !this.complete) Goto(Full);
            if (!active) return;
            Deactivate();
            DOTween.tweens.Remove(this);
        }

        internal virtual void Deactivate()
        {
            active = false;
        }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        Action<float> apply;

        internal override bool Startup()
        {
            if (Gone(target)) return false;
            apply = setup();
            return true;
        }

        internal override void Render(float at, bool rewinding)
        {
            if (apply == null || Gone(target)) return;
            apply(duration > 0 ? EaseFn.Eval(ease, at / duration) : rewinding ? 0 : 1);
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback cb; }
        readonly List<Item> items = new List<Item>();
        float at = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Insert(float time, Tween t, TweenCallback cb)
        {
            if (locked) return this;
            if (t != null)
            {
                if (!t.active || t.parent != null || t == this) return this;
                DOTween.tweens.Remove(t);
                time += t.delay;
                t.parent = this;
                t.locked = true;
                t.delay = 0;
                if (t.loops < 0) t.loops = 1;
                duration = Math.Max(duration, time + t.Full);
            }
            var item = new Item { at = time, tween = t, cb = cb };
            int i = items.Count;
            while (i > 0 && items[i - 1].at > time) i--;
            items.Insert(i, item);
            return this;
        }

        internal Sequence AddInterval(float interval)
        {
            if (!locked) duration += interval;
            return this;
        }

        internal override bool Startup() { return true; }

        internal override void Render(float to, bool rewinding)
        {
            if (ease != Ease.Linear && duration > 0) to = duration * EaseFn.Eval(ease, to / duration);
            float from = at;
            at = rewinding ? -1 : to;
            if (to >= from)
            {
                foreach (var it in items.ToArray())
                {
                    if (!active) return;
                    if (it.at > to) break;
                    if (it.cb != null) { if (it.at > from || (from < 0 && it.at >= 0)) Fire(it.cb); continue; }
                    if (it.at + it.tween.Full < from || Gone(it.tween.target)) continue;
                    it.tween.Goto(Math.Min(to - it.at, it.tween.Full));
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var it = items[i];
                    if (it.tween == null || !it.tween.started || it.at > from || Gone(it.tween.target)) continue;
                    it.tween.Goto(Math.Max(0, to - it.at));
                }
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var it in items) if (it.tween != null) it.tween.Deactivate();
        }
    }

    // The eases' standard formulas (Penner's), as DOTween evaluates them.
    static class EaseFn
    {
        const float S = 1.70158f;

        internal static float Eval(Ease e, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (e)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.OutQuad: return t * (2 - t);
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * (float)Math.Pow(t, 4) : 1 - 8 * (float)Math.Pow(1 - t, 4);
                case Ease.InBack: return t * t * ((S + 1) * t - S);
                case Ease.OutBack: t -= 1; return t * t * ((S + 1) * t + S) + 1;
                default: return t;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Updating += Update;
            Engine.Resetting += () =>
            {
                foreach (var t in tweens) t.Deactivate();
                tweens.Clear();
            };
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray()) if (t.active) t.Tick();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        // A tweener on a target; setup runs when the tween starts, reads the start values and returns the applier of an eased 0..1 value.
        internal static Tweener Make(object target, float duration, Func<Action<float>> setup)
        {
            return Add(new Tweener { target = target, duration = duration, ease = Ease.OutQuad, setup = setup });
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                // Only the target is matched, unlike DOTween's Kill, which also matches a tween's
                // id. These tweens have no id.
                if (t.active && ReferenceEquals(t.target, targetOrId)) { t.DoKill(complete); n++; }
            }
            return n;
        }
    }
}
