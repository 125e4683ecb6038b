// Replaces DOTween's shortcuts that this game calls: Transform scale and position tweens,
// Material.DOColor, CanvasGroup.DOFade, DOTween.To and DOVirtual.DelayedCall.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);
        public static Tween DOScale(this Transform t, Vector3 end, float duration) => Go(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tween DOScaleX(this Transform t, float end, float duration) => Axis(t, 0, end, duration, () => t.localScale, v => t.localScale = v);
        public static Tween DOScaleY(this Transform t, float end, float duration) => Axis(t, 1, end, duration, () => t.localScale, v => t.localScale = v);
        public static Tween DOScaleZ(this Transform t, float end, float duration) => Axis(t, 2, end, duration, () => t.localScale, v => t.localScale = v);
        public static Tween DOMove(this Transform t, Vector3 end, float duration) => Go(t, () => t.position, v => t.position = v, end, duration);
        public static Tween DOMoveX(this Transform t, float end, float duration) => Axis(t, 0, end, duration, () => t.position, v => t.position = v);
        public static Tween DOMoveY(this Transform t, float end, float duration) => Axis(t, 1, end, duration, () => t.position, v => t.position = v);
        public static Tween DOMoveZ(this Transform t, float end, float duration) => Axis(t, 2, end, duration, () => t.position, v => t.position = v);
        public static Tween DOLocalMove(this Transform t, Vector3 end, float duration) => Go(t, () => t.localPosition, v => t.localPosition = v, end, duration);
        public static Tween DOLocalMoveY(this Transform t, float end, float duration) => Axis(t, 1, end, duration, () => t.localPosition, v => t.localPosition = v);
        public static Tween DOColor(this Material m, Color end, float duration) =>
            Go(m, () => m.color, c => m.color = c, end, duration, (a, b, p) => a * (1 - p) + b * p, (a, b) => a + b);
        public static Tween DOFade(this CanvasGroup g, float end, float duration) => Go(g, () => g.alpha, a => g.alpha = a, end, duration);

        // One axis (0 x, 1 y, 2 z) of a Transform vector, so that tweens of its other axes run beside it.
        static Tween Axis(Transform t, int axis, float end, float duration, Func<Vector3> get, Action<Vector3> set) =>
            Go(t, () => { var v = get(); return axis == 0 ? v.x : axis == 1 ? v.y : v.z; },
                f => { var v = get(); if (axis == 0) v.x = f; else if (axis == 1) v.y = f; else v.z = f; set(v); }, end, duration);

        internal static Tween Go(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration) =>
            Go(target, get, set, end, duration, (a, b, p) => a * (1 - p) + b * p, (a, b) => a + b);

        static Tween Go(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            Go(target, get, set, end, duration, (a, b, p) => a * (1 - p) + b * p, (a, b) => a + b);

        // Tweens from the value at the start (plus end when relative) to end, unclamped, so curves
        // that overshoot do.
        static Tween Go<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add) =>
            new Tween(target, duration, relative =>
            {
                T from = get(), to = relative ? add(from, end) : end;
                return p => set(lerp(from, to, p));
            });
    }

    public static class DOTween
    {
        /// <summary>Tweens the value that getter reads and setter writes.</summary>
        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            ShortcutExtensions.Go(null, getter, setter, endValue, duration);
    }

    /// <summary>
    /// DelayedCall here waits in scaled game time, so a time scale of zero holds the callback back.
    /// DOTween's own DelayedCall ignores the time scale unless it is told otherwise.
    /// </summary>
    public static class DOVirtual
    {
        /// <summary>Calls callback once delay seconds of game time have passed.</summary>
        public static Tween DelayedCall(float delay, Action callback) => new Tween(null, delay, relative => p => { }).OnComplete(callback);
    }
}
