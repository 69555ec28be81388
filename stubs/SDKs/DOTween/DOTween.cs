// Stand-in for DOTween (DG.Tweening): tweens run on the player loop from a hidden runner object kept with
// DontDestroyOnLoad, reach their end value after their duration and then run OnComplete. A tween whose target
// is destroyed, or whose getter/setter throws, is dropped (DOTween's safe mode).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal Object target;
        internal bool hasTarget;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal bool killed;
        internal TweenCallback onComplete;

        internal abstract void Startup();
        internal abstract void Apply(float t);

        // DOTween's default ease, OutQuad.
        internal static float Eased(float t)
        {
            return 1f - (1f - t) * (1f - t);
        }

        // One frame: false once the tween is finished or dropped.
        internal bool Step(float dt)
        {
            if (killed || (hasTarget && target == null))
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += dt;
            float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
            Apply(Eased(t));
            if (t < 1f)
            {
                return true;
            }
            killed = true;
            onComplete?.Invoke();
            return false;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, v => v,
                (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t)), null);
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> To(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, v => v,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t)), target);
        }

        internal static T Add<T>(T tween, Object target) where T : Tween
        {
            tween.target = target;
            tween.hasTarget = !ReferenceEquals(target, null);
            if (runner == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here and in each move shortcut below; in DOTween, true
        /// rounds every tweened value to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.position, v => { var p = target.position; p.x = v.x; target.position = p; }, new Vector3(endValue, 0, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.position, v => { var p = target.position; p.y = v.y; target.position = p; }, new Vector3(0, endValue, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.localPosition, v => { var p = target.localPosition; p.x = v.x; target.localPosition = p; }, new Vector3(endValue, 0, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.localPosition, v => { var p = target.localPosition; p.y = v.y; target.localPosition = p; }, new Vector3(0, endValue, 0), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        // Fast mode: euler angles interpolated from the current ones to the given ones.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is ignored, so every mode acts as this plain interpolation of raw
            // euler values; for example, going from 350 to 10 sweeps 340 degrees back through 180,
            // where DOTween's Fast mode turns the short 20.
            return DOTween.Add(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, v => target.rotation = v, endValue, duration,
                q => q.eulerAngles, (a, b, t) => Quaternion.Euler(new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t))), target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        public T2 startValue;
        public T2 endValue;
        readonly Func<T1, T2> read;
        readonly Func<T2, T2, float, T1> lerp;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2> read, Func<T2, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.read = read;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = read(getter());
        }

        internal override void Apply(float t)
        {
            setter(lerp(startValue, endValue, t));
        }
    }

    // The hidden runner: advances every tween by Time.deltaTime each frame.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            var list = DOTween.tweens;
            foreach (var tween in list.ToArray())
            {
                bool alive;
                try
                {
                    alive = tween.Step(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: tween dropped: " + e.Message);
                    alive = false;
                }
                if (!alive)
                {
                    tween.killed = true;
                    list.Remove(tween);
                }
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }

    public struct QuaternionOptions
    {
    }
}
