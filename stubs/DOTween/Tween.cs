// Replaces DOTween's tween and Ease: the members this game calls. Tweens advance each frame in
// scaled game time on the engine's frame loop (through the UniRx replacement's FrameLoop).
using System;
using UniRx;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>The easing curves the game names; a tween without SetEase uses OutQuad.</summary>
    public enum Ease { InQuad, OutQuad, InCubic, OutCubic, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InBack, OutBack, OutElastic, OutBounce }

    /// <summary>
    /// Moves a value, from what it is when the tween starts (after its delay), to the end value
    /// in the given time along the ease's curve; stops if its target has been destroyed.
    /// </summary>
    public class Tween
    {
        readonly UnityEngine.Object target;
        readonly float duration;
        // Reads the start value (adding the end value to it when relative) and returns the setter
        // of the eased progress.
        readonly Func<bool, Action<float>> begin;
        Action<float> set;
        float delay;
        double time;
        Ease ease = Ease.OutQuad;
        bool relative;
        bool killed;
        Action onComplete;

        internal Tween(UnityEngine.Object target, float duration, Func<bool, Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            FrameLoop.Add(Step);
        }

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }

        public Tween SetDelay(float delay) { this.delay = delay; return this; }

        public Tween SetRelative() { relative = true; return this; }

        public Tween OnComplete(Action action) { onComplete = action; return this; }

        /// <summary>Stops the tween where it is, without its OnComplete.</summary>
        public void Kill() { killed = true; }

        bool Step()
        {
            // "is null" tells a tween without a target from one whose target was destroyed.
            if (killed || !(target is null) && target == null) return true;
            time += Time.deltaTime;
            if (time < delay) return false;
            set ??= begin(relative);
            var t = (float)Math.Min((time - delay) / duration, 1);
            set(Evaluate(t));
            if (t < 1) return false;
            onComplete?.Invoke();
            return true;
        }

        // The standard easing equations, over progress t from 0 to 1.
        float Evaluate(float t)
        {
            const float s = 1.70158f, b = 7.5625f, d = 2.75f;
            float u = t - 1;
            return ease switch
            {
                Ease.InQuad => t * t,
                Ease.OutQuad => t * (2 - t),
                Ease.InCubic => t * t * t,
                Ease.OutCubic => u * u * u + 1,
                Ease.InQuint => t * t * t * t * t,
                Ease.OutQuint => u * u * u * u * u + 1,
                Ease.InOutQuint => t < 0.5f ? 16 * t * t * t * t * t : 16 * u * u * u * u * u + 1,
                Ease.InExpo => t == 0 ? 0 : MathF.Pow(2, 10 * u),
                Ease.OutExpo => t == 1 ? 1 : 1 - MathF.Pow(2, -10 * t),
                Ease.InBack => t * t * ((s + 1) * t - s),
                Ease.OutBack => u * u * ((s + 1) * u + s) + 1,
                Ease.OutElastic => t == 0 || t == 1 ? t : MathF.Pow(2, -10 * t) * MathF.Sin((t - 0.075f) * 2 * MathF.PI / 0.3f) + 1,
                _ => t < 1 / d ? b * t * t
                    : t < 2 / d ? b * (t -= 1.5f / d) * t + 0.75f
                    : t < 2.5f / d ? b * (t -= 2.25f / d) * t + 0.9375f
                    : b * (t -= 2.625f / d) * t + 0.984375f,
            };
        }
    }
}
