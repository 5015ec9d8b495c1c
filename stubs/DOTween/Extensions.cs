// Stand-in for DOTween's extension methods (shortcuts, UI/Sprite modules, settings, controls, WaitForCompletion) that the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float v, bool snap = false)
        {
            float r = a + (b - a) * v;
            return snap ? (float)Math.Round(r) : r;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float v, bool snap = false)
        {
            return new Vector3(Lerp(a.x, b.x, v, snap), Lerp(a.y, b.y, v, snap), Lerp(a.z, b.z, v, snap));
        }

        static Vector2 Lerp(Vector2 a, Vector2 b, float v, bool snap = false)
        {
            return new Vector2(Lerp(a.x, b.x, v, snap), Lerp(a.y, b.y, v, snap));
        }

        static float Shortest(float d)
        {
            d %= 360;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.position; return v => t.position = Lerp(s, endValue, v, snapping); });
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.localPosition; return v => t.localPosition = Lerp(s, endValue, v, snapping); });
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { float s = t.localPosition.x; return v => { Vector3 p = t.localPosition; p.x = Lerp(s, endValue, v, snapping); t.localPosition = p; }; });
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { float s = t.localPosition.y; return v => { Vector3 p = t.localPosition; p.y = Lerp(s, endValue, v, snapping); t.localPosition = p; }; });
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.localScale; return v => t.localScale = Lerp(s, endValue, v); });
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(t, duration, () =>
            {
                if (mode == RotateMode.LocalAxisAdd)
                {
                    Quaternion q = t.localRotation;
                    return v => t.localRotation = q * Quaternion.Euler(endValue * v);
                }
                Vector3 s = t.localEulerAngles, e = endValue;
                if (mode == RotateMode.Fast) e = new Vector3(s.x + Shortest(e.x - s.x), s.y + Shortest(e.y - s.y), s.z + Shortest(e.z - s.z));
                return v => t.localRotation = Quaternion.Euler(Lerp(s, e, v));
            });
        }

        // Jumps numJumps times (each up with OutQuad and back down) while moving to endValue; a Sequence as in DOTween.
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            if (numJumps < 1) numJumps = 1;
            Tweener jump = DOTween.Make(t, duration, () =>
            {
                Vector3 s = t.localPosition;
                return v =>
                {
                    float k = v * numJumps * 2;
                    int i = Math.Min((int)k, numJumps * 2);
                    float f = i % 2 == 0 ? k - i : 1 - (k - i);
                    Vector3 p = Lerp(s, endValue, v);
                    p.y += jumpPower * f * (2 - f);
                    t.localPosition = snapping ? Lerp(p, p, 0, true) : p;
                };
            }).SetEase(Ease.Linear);
            Sequence seq = DOTween.Sequence().Append(jump).SetEase(Ease.OutQuad);
            seq.target = t;
            return seq;
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // UI module

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { Vector2 s = t.anchoredPosition; return v => t.anchoredPosition = Lerp(s, endValue, v, snapping); });
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { float s = t.anchoredPosition.x; return v => t.anchoredPosition = new Vector2(Lerp(s, endValue, v, snapping), t.anchoredPosition.y); });
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { float s = t.anchoredPosition.y; return v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, Lerp(s, endValue, v, snapping)); });
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, duration, () => { Vector2 s = t.sizeDelta; return v => t.sizeDelta = Lerp(s, endValue, v, snapping); });
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.Make(g, duration, () => { float s = g.color.a; return v => { Color c = g.color; c.a = Lerp(s, endValue, v); g.color = c; }; });
        }

        // Types the text in: DOTween's string tween replaces the old text from the left as the new one grows.
        public static Tweener DOText(this Text t, string endValue, float duration)
        {
            return DOTween.Make(t, duration, () =>
            {
                string s = t.text ?? "", e = endValue ?? "";
                return v =>
                {
                    // Characters are counted plainly, so a rich-text tag can appear half typed,
                    // unlike DOTween, whose DOText keeps tags whole by default.
                    int len = Math.Max(0, Math.Min(e.Length, (int)Math.Round(e.Length * v)));
                    int rest = s.Length > e.Length ? s.Length - (int)(s.Length * (e.Length == 0 ? 1f : (float)len / e.Length)) : s.Length - len;
                    string r = e.Substring(0, len);
                    if (len < e.Length && len < s.Length) r += s.Substring(len, Math.Min(rest, s.Length - len));
                    t.text = r;
                };
            });
        }

        // Sprite module

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return DOTween.Make(r, duration, () => { float s = r.color.a; return v => { Color c = r.color; c.a = Lerp(s, endValue, v); r.color = c; }; });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.locked) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active && !t.locked) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active && !t.locked) t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onPlay = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Insert(s.duration, t, null);
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            return s.AddInterval(interval);
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.Insert(s.duration, null, callback);
        }

    }

    public static class TweenExtensions
    {
        // Nested tweens are controlled by their Sequence, as in DOTween.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.active && t.parent == null) t.DoKill(complete);
        }

        // Tweens and sequences play by themselves from the next update (DOTween's autoPlay); Play resumes nothing here.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(t);
        }

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitForTween(Tween t) { this.t = t; }
            public override bool keepWaiting { get { return t != null && t.active && !t.complete; } }
        }
    }
}
