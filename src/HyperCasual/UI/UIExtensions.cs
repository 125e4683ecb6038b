/*
 * RectTransform helpers for the UI components: the size of the rect, which edge the pivot sits
 * on, and setting the width or height of sizeDelta alone.
 */
using UnityEngine;

namespace HyperCasual
{
    public static class UIExtensions
    {
        public enum HorizontalEdge
        {
            Left,
            Center,
            Right
        }

        public enum VerticalEdge
        {
            Bottom,
            Center,
            Top
        }

        public static Vector2 GetSize(this RectTransform transform)
        {
            return transform.rect.size;
        }

        public static float GetWidth(this RectTransform transform)
        {
            return transform.rect.width;
        }

        public static float GetHeight(this RectTransform transform)
        {
            return transform.rect.height;
        }

        /// <summary>
        /// Left for a pivot x of 0, Right for 1, Center otherwise.
        /// </summary>
        public static HorizontalEdge GetHorizontalPivot(this RectTransform transform)
        {
            var x = transform.pivot.x;
            return x == 0f ? HorizontalEdge.Left : x == 1f ? HorizontalEdge.Right : HorizontalEdge.Center;
        }

        /// <summary>
        /// Bottom for a pivot y of 0, Top for 1, Center otherwise.
        /// </summary>
        public static VerticalEdge GetVerticalPivot(this RectTransform transform)
        {
            var y = transform.pivot.y;
            return y == 0f ? VerticalEdge.Bottom : y == 1f ? VerticalEdge.Top : VerticalEdge.Center;
        }

        public static void SetDeltaWidth(this RectTransform transform, float width)
        {
            transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
        }

        public static void SetDeltaHeight(this RectTransform transform, float height)
        {
            transform.sizeDelta = new Vector2(transform.sizeDelta.x, height);
        }
    }
}
