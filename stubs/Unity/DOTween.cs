// Stand-in for the DOTween tweening plug-in (DG.Tweening): tweens advanced by the engine's frame loop with
// real interpolation, the settings the game chains (From, SetDelay, SetLoops, SetEase, callbacks, target, id),
// DOTween.To with a plugin, the spiral plugin and the DOTweenAnimation component.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        /// <summary>Shortest way to the end angles (never more than 180 degrees per axis).</summary>
        Fast,
        /// <summary>The end angles as given, e.g. -360 turns a full circle.</summary>
        FastBeyond360,
        /// <summary>The end value is added to the start angles.</summary>
        LocalAxisAdd,
        /// <summary>Same as LocalAxisAdd here (the stand-in keeps rotations as Euler angles).</summary>
        WorldAxisAdd
    }

    public enum SpiralMode
    {
        Expand,
        ExpandThenContract
    }

    /// <summary>
    /// One running animation. Life: created (waits for the next DOTween.Step) -> delay -> start values read
    /// -> loops -> complete (OnComplete) -> killed (unless kept for a restart).
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal TweenCallback onStepComplete;
        internal bool autoKill = true;

        internal bool playing = true;
        internal bool started;
        internal bool startValuesSet;
        internal bool complete;
        internal bool killed;
        internal float delayElapsed;
        internal float elapsed;
        internal int completedLoops;

        /// <summary>Reads the start value from the target (first start, after the delay).</summary>
        internal abstract void Startup();
        /// <summary>Swaps start and end for From(): the end becomes the current value, the target jumps to the given one.</summary>
        internal abstract void MakeFrom();
        /// <summary>Writes the value for the eased fraction (0 = start, 1 = end; OutBack overshoots).</summary>
        internal abstract void Evaluate(float easedFraction);

        internal bool TargetDestroyed => target is UnityEngine.Object o && !o;

        internal void Advance(float dt)
        {
            if (killed || complete || !playing) return;
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                started = true;
                if (!startValuesSet)
                {
                    Startup();
                    startValuesSet = true;
                }
            }
            elapsed += dt;
            while (!killed)
            {
                if (duration > 0 && elapsed < duration)
                {
                    Apply(elapsed / duration);
                    return;
                }
                Apply(1f);
                completedLoops++;
                Call(onStepComplete);
                if (loops >= 0 && completedLoops >= Math.Max(loops, 1))
                {
                    complete = true;
                    Call(onComplete);
                    if (autoKill) killed = true;
                    return;
                }
                // An endless zero-length tween finishes one loop per step.
                if (duration <= 0) return;
                elapsed -= duration;
            }
        }

        /// <summary>Position within the current loop, 0..1; a Yoyo tween plays its odd loops backwards.</summary>
        void Apply(float fraction)
        {
            bool backwards = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
            Evaluate(EaseValue(ease, backwards ? 1f - fraction : fraction));
        }

        internal void Restart()
        {
            if (killed) return;
            started = false;
            complete = false;
            playing = true;
            delayElapsed = 0;
            elapsed = 0;
            completedLoops = 0;
            if (startValuesSet) Evaluate(EaseValue(ease, 0f));
        }

        internal void Pause() { playing = false; }
        internal void Play() { playing = true; }
        internal void Kill() { killed = true; }

        static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // Like the safe mode of the plug-in: a failing callback is reported, the frame goes on.
                Debug.LogError("DOTween callback failed: " + e);
            }
        }

        internal static float EaseValue(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.OutBack:
                    {
                        const float s = 1.70158f;
                        float u = t - 1f;
                        return 1f + (s + 1f) * u * u * u + s * u * u;
                    }
                default: // OutQuad, also for Unset (the default ease)
                    return t * (2f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(
            TweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
            where TPlugOptions : struct
        {
            var t = new TweenerCore<T1, T2, TPlugOptions>(plugin, getter, setter, endValue, duration);
            tweens.Add(t);
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(FloatPlugin.Instance, getter, setter, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return To(Vector3Plugin.Instance, getter, setter, endValue, duration);
        }

        /// <summary>Restarts (with their delay) every live tween whose id equals `id`, including DOTweenAnimation tweens.</summary>
        public static int Restart(object id)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                // A DOTweenAnimation's tween answers to the component's current id.
                object tweenId = t.target is DOTweenAnimation a ? a.id : t.id;
                if (t.killed || t.TargetDestroyed || !Equals(tweenId, id)) continue;
                t.Restart();
                n++;
            }
            return n;
        }

        /// <summary>Called by the engine once a frame with the scaled delta time.</summary>
        internal static void Step(float deltaTime)
        {
            // Tweens created during this step (in callbacks) start on the next one.
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.TargetDestroyed)
                {
                    t.killed = true;
                    continue;
                }
                t.Advance(deltaTime);
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static int TweenCount => tweens.Count;
    }

    /// <summary>Settings chained right after creation; they take effect because a tween starts on the next step.</summary>
    public static class TweenSettingsExtensions
    {
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.started && !t.startValuesSet)
            {
                t.MakeFrom();
                t.startValuesSet = true;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>-1 loops for ever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, t.loopType);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Called at the end of every loop (also the last one, before OnComplete).</summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }
    }

    /// <summary>The shortcuts the game calls on transforms and images.</summary>
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Tweens the world Euler angles.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = DOTween.To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration).SetTarget(target);
            t.plugOptions.isRotation = true;
            t.plugOptions.rotateMode = mode;
            return t;
        }

        /// <summary>Tweens the alpha of the image's colour.</summary>
        public static TweenerCore<float, float, FloatOptions> DOFade(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration).SetTarget(target);
        }
    }

    /// <summary>
    /// Tween set up on a UI object (the layout gives its id). Stand-in animation: a short scale pulse of its
    /// transform, up by 10% and back to the scale it had when the component woke, played by DORestart /
    /// DOPlay / DOTween.Restart(id) and held by DOPause. It does not play by itself.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";

        const float PulseScale = 1.1f;
        const float PulseHalfTime = 0.15f;

        TweenerCore<Vector3, Vector3, VectorOptions> tween;

        void Awake()
        {
            EnsureTween();
        }

        void EnsureTween()
        {
            // A copied component may hold its original's tween: each component builds its own.
            if (tween != null && !tween.killed && ReferenceEquals(tween.target, this)) return;
            Vector3 baseScale = transform.localScale;
            Transform tr = transform;
            tween = DOTween.To(() => tr.localScale, v => tr.localScale = v, baseScale * PulseScale, PulseHalfTime)
                .SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad).SetTarget(this).SetId(id);
            tween.SetStartEnd(baseScale, baseScale * PulseScale);
            tween.autoKill = false;
            tween.playing = false;
        }

        public void DORestart()
        {
            EnsureTween();
            tween.id = id;
            tween.Restart();
        }

        /// <summary>fromHere is accepted for the call's shape; the pulse always starts from its base scale.</summary>
        public void DORestart(bool fromHere)
        {
            DORestart();
        }

        public void DOPause()
        {
            if (tween != null) tween.Pause();
        }

        public void DOPlay()
        {
            EnsureTween();
            tween.Play();
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue;
        public T2 endValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal readonly TweenPlugin<T1, T2, TPlugOptions> plugin;

        internal TweenerCore(TweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.plugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        /// <summary>Fixes both ends now, so the start is not read from the target when the tween starts.</summary>
        internal void SetStartEnd(T2 start, T2 end)
        {
            startValue = start;
            endValue = end;
            startValuesSet = true;
        }

        internal override void Startup() => plugin.Startup(this);
        internal override void MakeFrom() => plugin.MakeFrom(this);
        internal override void Evaluate(float easedFraction) => plugin.Evaluate(this, easedFraction);
    }
}

namespace DG.Tweening.Plugins.Core
{
    /// <summary>How a tween of values T1 (what the getter/setter see) toward T2 (start/end) is computed.</summary>
    public abstract class TweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        internal abstract void Startup(TweenerCore<T1, T2, TPlugOptions> t);
        internal abstract void MakeFrom(TweenerCore<T1, T2, TPlugOptions> t);
        internal abstract void Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float easedFraction);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
        public bool snapping;
    }

    public struct VectorOptions
    {
        public bool snapping;
        internal bool isRotation;
        internal RotateMode rotateMode;
    }

    public struct SpiralOptions
    {
        public SpiralMode mode;
        public float speed;
        public float frequency;
        public float depth;
        public bool snapping;
        internal Vector3 axis;
        internal Vector3 side;
        internal Vector3 up;
    }
}

namespace DG.Tweening.Plugins
{
    internal sealed class FloatPlugin : TweenPlugin<float, float, FloatOptions>
    {
        internal static readonly FloatPlugin Instance = new FloatPlugin();

        internal override void Startup(TweenerCore<float, float, FloatOptions> t)
        {
            t.startValue = t.getter();
        }

        internal override void MakeFrom(TweenerCore<float, float, FloatOptions> t)
        {
            t.startValue = t.endValue;
            t.endValue = t.getter();
            t.setter(t.startValue);
        }

        internal override void Evaluate(TweenerCore<float, float, FloatOptions> t, float e)
        {
            float v = t.startValue + (t.endValue - t.startValue) * e;
            t.setter(t.plugOptions.snapping ? (float)Math.Round(v) : v);
        }
    }

    internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        internal static readonly Vector3Plugin Instance = new Vector3Plugin();

        internal override void Startup(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            t.startValue = t.getter();
            if (!t.plugOptions.isRotation) return;
            Vector3 s = t.startValue, e = t.endValue;
            switch (t.plugOptions.rotateMode)
            {
                case RotateMode.Fast:
                    t.endValue = new Vector3(s.x + ShortestDelta(s.x, e.x), s.y + ShortestDelta(s.y, e.y), s.z + ShortestDelta(s.z, e.z));
                    break;
                case RotateMode.LocalAxisAdd:
                case RotateMode.WorldAxisAdd:
                    t.endValue = s + e;
                    break;
            }
        }

        static float ShortestDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        internal override void MakeFrom(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            t.startValue = t.endValue;
            t.endValue = t.getter();
            t.setter(t.startValue);
        }

        internal override void Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float e)
        {
            Vector3 v = t.startValue + (t.endValue - t.startValue) * e;
            if (t.plugOptions.snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            t.setter(v);
        }
    }

    /// <summary>
    /// Spiral motion (stand-in maths). The tween's end value is the axis, not a destination. With u = eased
    /// fraction * duration (seconds of motion so far):
    ///   position = start + axis * (depth * u) + (side * cos(frequency * u) + up * sin(frequency * u)) * radius
    ///   radius   = speed * u                       (Expand: the arm keeps growing)
    ///            = speed * min(u, duration - u)    (ExpandThenContract: grows for half the time, then shrinks back to the axis)
    /// frequency is the turning rate in radians per second, depth the travel along the axis per second,
    /// speed the growth of the radius per second; snapping rounds every written position to whole units.
    /// side/up are two directions at right angles to the axis. From() does nothing on a spiral.
    /// </summary>
    public class SpiralPlugin : TweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        static readonly SpiralPlugin instance = new SpiralPlugin();

        public static SpiralPlugin Get() => instance;

        internal override void Startup(TweenerCore<Vector3, Vector3, SpiralOptions> t)
        {
            t.startValue = t.getter();
            Vector3 axis = t.endValue.magnitude > 0 ? t.endValue.normalized : Vector3.forward;
            Vector3 side = Vector3.Cross(axis, Vector3.up);
            if (side.magnitude < 0.001f) side = Vector3.Cross(axis, Vector3.right);
            side = side.normalized;
            t.plugOptions.axis = axis;
            t.plugOptions.side = side;
            t.plugOptions.up = Vector3.Cross(axis, side).normalized;
        }

        internal override void MakeFrom(TweenerCore<Vector3, Vector3, SpiralOptions> t)
        {
        }

        internal override void Evaluate(TweenerCore<Vector3, Vector3, SpiralOptions> t, float e)
        {
            SpiralOptions o = t.plugOptions;
            float u = e * t.duration;
            float radius = o.mode == SpiralMode.ExpandThenContract ? o.speed * Math.Min(u, t.duration - u) : o.speed * u;
            float angle = o.frequency * u;
            Vector3 v = t.startValue + o.axis * (o.depth * u)
                + (o.side * (float)Math.Cos(angle) + o.up * (float)Math.Sin(angle)) * radius;
            if (o.snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            t.setter(v);
        }
    }
}
