using UnityEngine;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using DG.Tweening;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// Methods that extend SpriteRenderer and allow to directly create and control tweens from their instances.
    /// </summary>
    public static class DOTweenModuleSprite
    {
        #region DOColor

        /// <summary>Tweens a SpriteRenderer's color to the given value.
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The end value to reach</param>
        /// <param name="duration">The duration of the tween</param>
        public static DG.Tweening.Core.TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> t = DOTween.To(() => target.color, x => target.color = x, endValue, duration);
            // Setting the target lets tweens be found or killed through the SpriteRenderer.
            TweenSettingsExtensions.SetTarget(t, target);
            return t;
        }

        /// <summary>Tweens a SpriteRenderer's alpha color to the given value. 
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The end value to reach</param>
        /// <param name="duration">The duration of the tween</param>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> t = DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration);
            TweenSettingsExtensions.SetTarget(t, target);
            return t;
        }

        /// <summary>Tweens a SpriteRenderer's color using the given gradient 
        /// (with the gradient's alpha)</summary>
        /// <param name="gradient">The gradient to use</param>
        /// <param name="duration">The duration of the tween</param>
        public static Sequence DOGradientColor(this SpriteRenderer target, Gradient gradient, float duration)
        {
            Sequence s = DOTween.Sequence();
            GradientColorKey[] colors = gradient.colorKeys;
            int len = colors.Length;
            for (int i = 0; i < len; ++i)
            {
                GradientColorKey c = colors[i];
                // A first key at time 0 is applied instantly instead of tweened.
                if (i == 0 && c.time <= 0)
                {
                    target.color = c.color;
                    continue;
                }
                // Gradient key times run from 0 to 1. With duration 2 and keys at 0, 0.25 and 1,
                // key 0 is set instantly, key 1 takes 2 * 0.25 = 0.5, and the last takes whatever
                // remains, 2 - 0.5 = 1.5, so the total stays exactly 2.
                float colorDuration = i == len - 1
                                      ? (duration - s.Duration(false)) // Verifies that total duration is correct
                                      : duration * (i == 0 ? c.time // First key, react immediately to gradient start
                                                            : c.time - colors[i - 1].time);
                s.Append(target.DOColor(c.color, colorDuration).SetEase(Ease.Linear));
            }
            TweenSettingsExtensions.SetTarget(s, target);
            return s;
        }
        #endregion

        #region Blendable

        /// <summary>Tweens a SpriteRenderer color between the current value and the given value,
        /// in a way that allows other DOBlendableColor tweens to work together on the same target,
        /// instead than fight each other as multiple DOColor would do. 
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The value to tween to</param>
        /// <param name="duration">The duration of the tween</param>
        public static Tweener DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            // The tween runs from zero to the difference between the target and current colour
            // instead of between absolute colours.
            endValue -= target.color;
            Color to = new Color(0, 0, 0, 0);

            return TweenSettingsExtensions.SetTarget(
                DG.Tweening.Core.Extensions.Blendable(DOTween.To(
                    () => to,
                    x => {
                        // Only the change since the previous update is added, so several blendable
                        // tweens on one renderer sum their effects. Going from 0.2 to 1 gives a
                        // delta of 0.8, and at the halfway point x is 0.4, so 0.4 has been added
                        // so far.
                        Color diffC = x - to;
                        to = x;
                        target.color += diffC;
                    }, endValue, duration)), target
            );
        }
        #endregion
    }
}
