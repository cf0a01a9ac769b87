// Stand-in for the tweening library (DG.Tweening): tweens that really run over time, advanced each frame
// by a hidden component, with the shortcuts the launcher's scripts call.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, OutQuad }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal float duration;
        internal float elapsed;
        internal TweenCallback onComplete;
        internal bool started;

        /// <summary>
        /// includeLoops is ignored, since this stub's tweens have no loops at all.
        /// </summary>
        public float Duration(bool includeLoops = true) => duration;

        /// <summary>Moves the tween on; true once it has reached its end.</summary>
        internal virtual bool Advance(float deltaTime)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed = Math.Min(elapsed + deltaTime, duration);
            float position = duration <= 0 ? 1 : elapsed / duration;
            Apply(EaseManager.Evaluate(ease, position));
            if (position < 1) return false;
            onComplete?.Invoke();
            return true;
        }

        internal virtual void Begin()
        {
        }

        internal virtual void Apply(float t)
        {
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();
        private int current;

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            tweens.Add(t);
            duration += t.duration;
            return this;
        }

        internal override bool Advance(float deltaTime)
        {
            // Only the running tween gets the frame's time, and time left over when it ends is not
            // passed to the next one: with 0.3 and 0.2 second tweens and 0.25 second frames, the
            // sequence ends after three frames, not two. DOTween carries the leftover time
            // forward.
            if (current < tweens.Count && tweens[current].Advance(deltaTime)) current++;
            if (current < tweens.Count) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    /// <summary>Tweens run each frame; as in safe mode, a tween whose target was destroyed is killed without callbacks.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        private static GameObject runner;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Play(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Play(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Play(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Play(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, Color.LerpUnclamped));

        /// <summary>Tweens only the alpha, keeping the colour's other channels as they are at each step.</summary>
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            Play(new TweenerCore<Color, Color, ColorOptions>(getter, setter, new Color(0, 0, 0, endValue), duration, (a, b, t) =>
            {
                Color now = getter();
                now.a = a.a + (b.a - a.a) * t;
                return now;
            }));

        public static Sequence Sequence() => Play(new Sequence());

        private static T Play<T>(T tween) where T : Tween
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<TweenRunner>();
            }
            active.Add(tween);
            return tween;
        }

        internal static void Clear()
        {
            active.Clear();
            runner = null;
        }

        private class TweenRunner : MonoBehaviour
        {
            private void Update()
            {
                foreach (Tween tween in active.ToArray())
                {
                    if (tween.target is UnityEngine.Object target && target.IsDestroyed) active.Remove(tween);
                    else if (active.Contains(tween) && tween.Advance(Time.deltaTime)) active.Remove(tween);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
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
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration).SetTarget(target);

        /// <summary>
        /// Euler angles are interpolated one by one here, so going from 350 to 10 degrees turns
        /// through 340 degrees; DOTween's default rotate mode takes the shortest way, 20 degrees.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration).SetTarget(target);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        private readonly DOGetter<T1> getter;
        private readonly DOSetter<T1> setter;
        private readonly Func<T1, T2, float, T1> lerp;
        public T1 startValue;
        public T2 endValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Begin() => startValue = getter();

        internal override void Apply(float t) => setter(lerp(startValue, endValue, t));
    }

    public static class Extensions
    {
        /// <summary>Marks a tween as one that adds its changes to the target's value instead of setting it.</summary>
        public static T Blendable<T>(T t) where T : Tweener => t;
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>
        /// Every ease other than Linear, Unset included, is computed as OutQuad here, 1 - (1 -
        /// t)^2, so 0.5 gives 0.75.
        /// </summary>
        public static float Evaluate(Ease ease, float time) => ease == Ease.Linear ? time : -time * (time - 2);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
    }

    public struct FloatOptions : IPlugOptions
    {
    }

    public struct VectorOptions : IPlugOptions
    {
    }

    public struct ColorOptions : IPlugOptions
    {
        public bool alphaOnly;
    }
}

namespace DG.Tweening.Plugins
{
    public static class PluginsManager
    {
    }
}
