/*
 * Sizes a bar RectTransform to a 0–1 fraction of its parent's size and can show a text label; it
 * also runs in edit mode. SetRatio resizes the width when the bar's pivot sits on the left or
 * right edge. Otherwise it resizes the height when the pivot is on the top or bottom, and with any
 * other pivot it only stores the ratio.
 */
using HyperCasual;
using UnityEngine;

namespace HyperCasual.UI
{
    [ExecuteInEditMode]
    public class Gauge : MonoBehaviour
    {
        [SerializeField] RectTransform bar = null;
        [SerializeField] UnityEngine.UI.Text label = null;
        [SerializeField, Range(0f, 1f)] float ratio = 1f;

        RectTransform _parent;
        /// <summary>
        /// The parent is cached on first use. After the bar is reparented, call UpdateParent so the
        /// next SetRatio reads the new parent.
        /// </summary>
        RectTransform parent
        {
            get
            {
                if (_parent == null && bar != null && bar.parent != null)
                {
                    _parent = bar.parent as RectTransform;
                }
                return _parent;
            }
        }

        public void UpdateParent()
        {
            _parent = null;
        }

        public float GetRatio()
        {
            return ratio;
        }

        public void SetRatio(float ratio)
        {
            // Example: 1.3 clamps to 1, so the bar fills a 200-wide parent; 0.25 gives a width of
            // 50.
            this.ratio = Mathf.Clamp01(ratio);
            if (bar == null)
            {
                return;
            }

            var size = parent.GetSize();
            var horizontalPivot = bar.GetHorizontalPivot();
            if (horizontalPivot == UIExtensions.HorizontalEdge.Left || horizontalPivot == UIExtensions.HorizontalEdge.Right)
            {
                bar.SetDeltaWidth(size.x * this.ratio);
                return;
            }

            var verticalPivot = bar.GetVerticalPivot();
            if (verticalPivot == UIExtensions.VerticalEdge.Top || verticalPivot == UIExtensions.VerticalEdge.Bottom)
            {
                bar.SetDeltaHeight(size.y * this.ratio);
                return;
            }
        }

        public void SetLabel(string text)
        {
            if (label == null)
            {
                return;
            }

            this.label.text = text;
        }
    }
}
