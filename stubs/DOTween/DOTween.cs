// Working replacement for DOTween (DG.Tweening): tweens with easing, delay, loops, relative ends and callbacks, advanced
// by the engine stand-in's frame loop (Host.Step) with Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad, OutCubic, InOutQuart, OutQuint, InOutQuint, OutExpo, OutBack }

    public enum LoopType { Restart, Yoyo }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Active = new List<Tween>();

        /// <summary>
        /// Does nothing in this stub, while DOTween's Init sets up its engine with the given
        /// recycling, safe-mode and logging options; tweens here run without it.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new Tweener<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new Tweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new Tweener<Color>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }

        /// <summary>Kills the tweens whose target (or the tween itself) is targetOrId; complete first sets their end values.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var hits = s_Active.Where(t => t == targetOrId || (t.target != null && t.target.Equals(targetOrId))).ToList();
            foreach (var t in hits) t.Kill(complete);
            return hits.Count;
        }

        // Called by Host.Step once a frame.
        internal static void Update(float deltaTime)
        {
            foreach (var t in s_Active.ToArray()) t.Advance(deltaTime);
        }
        internal static void Reset() { s_Active.Clear(); }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, killed;
        internal TweenCallback onComplete;

        internal Tween() { DOTween.s_Active.Add(this); }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete)
            {
                if (!started) { started = true; Startup(); }
                Apply(Ease01(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0 : 1));
                onComplete?.Invoke();
            }
            killed = true;
            DOTween.s_Active.Remove(this);
        }

        internal abstract void Startup();
        internal abstract void Apply(float easedPosition);

        internal void Advance(float dt)
        {
            if (killed) return;
            // A tween on a destroyed object is dropped, as DOTween's safe mode does.
            if (target is UnityEngine.Object o && !o) { Kill(); return; }
            elapsed += dt;
            if (elapsed < delay) return;
            try
            {
                if (!started) { started = true; Startup(); }
                float t = elapsed - delay;
                bool done = duration <= 0 || (loops != -1 && t >= duration * loops);
                int cycle = done ? Math.Max(loops, 1) - 1 : (int)(t / duration);
                float p = done ? 1 : (t - cycle * duration) / duration;
                Apply(Ease01(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - p : p));
                if (!done) return;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target threw and the tween was killed: " + e.Message);
                Kill();
                return;
            }
            killed = true;
            DOTween.s_Active.Remove(this);
            onComplete?.Invoke();
        }

        float Ease01(float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - p, 3);
                case Ease.InOutQuart: return p < 0.5f ? 8 * p * p * p * p : 1 - (float)Math.Pow(-2 * p + 2, 4) / 2;
                case Ease.OutQuint: return 1 - (float)Math.Pow(1 - p, 5);
                case Ease.InOutQuint: return p < 0.5f ? 16 * p * p * p * p * p : 1 - (float)Math.Pow(-2 * p + 2, 5) / 2;
                case Ease.OutExpo: return p >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * p);
                case Ease.OutBack: { const float s = 1.70158f; float q = p - 1; return 1 + (s + 1) * q * q * q + s * q * q; }
                default: return 1 - (1 - p) * (1 - p); // OutQuad, DOTween's default
            }
        }
    }

    public abstract class Tweener : Tween { }

    // The start value is read when the tween starts (after its delay), as DOTween does.
    sealed class Tweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T start, end;

        internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.lerp = lerp; this.add = add;
        }
        internal override void Startup()
        {
            start = getter();
            if (relative) end = add(start, end);
        }
        internal override void Apply(float p) { setter(lerp(start, end, p)); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        /// <summary>loops -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
