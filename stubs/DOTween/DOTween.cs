// Stand-in for the DOTween tweening plug-in (DG.Tweening): tweens that really move values over the engine's virtual time.
// A hidden DontDestroyOnLoad object's Update advances every tween by Time.deltaTime each frame, as the real plug-in does.
// Only the members the game calls: the Transform/Graphic shortcuts, DOTween.To on an int, SetEase, SetDelay, OnUpdate and OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutBack, InBack, InOutBack, OutBounce, InBounce, InOutBounce, OutElastic, InElastic, InOutElastic, OutExpo, InExpo, InOutExpo }

    /// <summary>Fast takes the shortest way to the end angles; FastBeyond360 turns through the whole difference (full circles too).</summary>
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>
    /// A tween: waits its delay, then runs for its duration and completes (fires OnComplete) and is gone.
    /// A tween with a target (a Transform, a Graphic) stops quietly, without callbacks, once the target is destroyed.
    /// </summary>
    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal Ease ease = Ease.OutQuad;       // the plug-in's default ease
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal float elapsed;                 // time since the tween was started, delay included
        internal bool started, killed;
        private readonly Object target;

        protected Tween(Object target) { this.target = target; }

        private bool TargetGone { get { return !ReferenceEquals(target, null) && target == null; } }

        /// <summary>Moves the tween to the given time (delay included); true once it has finished or was stopped.</summary>
        internal bool GoTo(float time)
        {
            if (killed) return true;
            if (TargetGone) { killed = true; return true; }
            if (time < delay) return false;
            float local = time - delay;
            if (!started) { started = true; Startup(); }
            bool done = local >= duration;
            Render(done ? duration : local);
            Fire(onUpdate);
            if (killed) return true;
            if (TargetGone) { killed = true; return true; }
            if (!done) return false;
            killed = true;
            Fire(onComplete);
            return true;
        }

        /// <summary>Reads the start values when the tween starts (after its delay).</summary>
        internal abstract void Startup();
        /// <summary>Sets the values for the given time after the delay (0..duration).</summary>
        internal abstract void Render(float local);

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    /// <summary>A tween of one value: at start it reads the value and gets the function that sets it for an eased progress.</summary>
    public class Tweener : Tween
    {
        private readonly Func<Action<float>> startup;
        private Action<float> apply;

        internal Tweener(Object target, float duration, Func<Action<float>> startup) : base(target)
        {
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
        }

        internal override void Startup() { apply = startup(); }

        internal override void Render(float local)
        {
            float t = duration > 0f ? Mathf.Clamp01(local / duration) : 1f;
            apply?.Invoke(t >= 1f ? 1f : EaseCurve.Evaluate(ease, t));
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static Updater updater;

        /// <summary>
        /// Registers a new tween with the updater, creating the updater first if there is none (or the engine was reset,
        /// which destroys it); the tweens of the old run are dropped with the old updater.
        /// </summary>
        internal static void Add(Tween t)
        {
            if (updater == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<Updater>();
            }
            tweens.Add(t);
        }


        /// <summary>Tweens a value that the getter reads (when the tween starts) and the setter sets, rounded to whole numbers.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            var t = new Tweener(null, duration, () =>
            {
                int from = getter();
                return p => setter((int)Math.Round(from + (endValue - from) * (double)p));
            });
            Add(t);
            return t;
        }

        /// <summary>Advances every playing tween by one frame; finished and stopped tweens leave the list.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                bool done;
                t.elapsed += deltaTime;
                try { done = t.GoTo(t.elapsed); }
                catch (Exception ex) { Debug.LogException(ex); t.killed = done = true; }
                if (done) tweens.Remove(t);
            }
        }

        /// <summary>The hidden object's script: the engine calls its Update every frame.</summary>
        internal sealed class Updater : MonoBehaviour
        {
            private void Update() { DOTween.Update(Time.deltaTime); }
        }
    }

    /// <summary>Settings chained on a tween, as the game calls them.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>Waits this long before starting; the start values are read when the delay is over.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started) t.delay = Math.Max(0f, delay);
            return t;
        }

        /// <summary>Called each frame the tween sets its values.</summary>
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }
    }

    /// <summary>The shortcuts the game calls on engine objects; each tween starts from the value it finds when it starts.</summary>
    public static class ShortcutExtensions
    {
        private static Tweener Make(Object target, float duration, Func<Action<float>> startup)
        {
            var t = new Tweener(target, duration, startup);
            DOTween.Add(t);
            return t;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.position;
                return p => target.position = Snap(Vector3.LerpUnclamped(from, endValue, p), snapping);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return p => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, p), snapping);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = Vector3.LerpUnclamped(from, endValue, p);
            });
        }

        /// <summary>Turns to the given euler angles (world rotation).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.eulerAngles;
                Vector3 to = endValue;
                if (mode == RotateMode.Fast)
                {
                    to = new Vector3(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z));
                }
                return p => target.rotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, p));
            });
        }

        /// <summary>
        /// Springs the scale towards scale + punch and back, swinging vibrato times with shrinking swings, and ends on the
        /// start scale. Elasticity (0..1) is how far the swings go past the start scale on the other side.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            float swings = Math.Max(1, vibrato);
            float back = Mathf.Clamp01(elasticity);
            Tweener t = Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p =>
                {
                    float wave = p >= 1f ? 0f : Mathf.Sin(p * swings * Mathf.PI) * (1f - p);
                    if (wave < 0f) wave *= back;
                    target.localScale = from + punch * wave;
                };
            });
            return t.SetEase(Ease.Linear);
        }

        /// <summary>Fades the alpha of an Image, a Text or a TextMesh Pro text.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.color.a;
                return p =>
                {
                    Color c = target.color;
                    c.a = Mathf.LerpUnclamped(from, endValue, p);
                    target.color = c;
                };
            });
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        private static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }
    }

    /// <summary>The ease curves: progress 0..1 in, eased progress out (0 at the start, 1 at the end).</summary>
    internal static class EaseCurve
    {
        private const float Back = 1.70158f;
        private const float Pi = (float)Math.PI;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Pi / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Pi / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Pi * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1f + (Back + 1f) * Mathf.Pow(t - 1f, 3f) + Back * Mathf.Pow(t - 1f, 2f);
                case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, t * 2f) / 2f : 0.5f + Evaluate(Ease.OutBack, t * 2f - 1f) / 2f;
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                case Ease.OutElastic: return t <= 0f ? 0f : t >= 1f ? 1f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Pi / 3f)) + 1f;
                case Ease.InElastic: return t <= 0f ? 0f : t >= 1f ? 1f : 1f - Evaluate(Ease.OutElastic, 1f - t);
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, t * 2f) / 2f : 0.5f + Evaluate(Ease.OutElastic, t * 2f - 1f) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? Evaluate(Ease.InExpo, t * 2f) / 2f : 0.5f + Evaluate(Ease.OutExpo, t * 2f - 1f) / 2f;
                default: return 1f - (1f - t) * (1f - t);   // OutQuad, also for Unset
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
