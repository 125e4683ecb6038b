/*
 * Shrinks a UI rectangle's anchors so it stays inside the screen's safe area, and reapplies this
 * on orientation changes when the app can rotate. The first pass records the designed anchors, and
 * later passes restore them before clamping. Repeated rotations therefore clamp the original
 * layout, not one that is already clamped.
 */
using UnityEngine;

namespace HyperCasual.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class SafeAreaBounds : MonoBehaviour
    {
        private RectTransform _container;

        private RectTransform container
        {
            get
            {
                if (!_container)
                {
                    _container = transform as RectTransform;
                }

                return _container;
            }
        }

        private Vector2? anchorMin;
        private Vector2? anchorMax;

        void Start()
        {
            ApplySafeArea();

            if (ApplicationStatusDetector.IsOrientationRotatable())
            {
                SingletonMonoBehaviour<ApplicationStatusDetector>.Instance.OnChangeOrientation.AddListener(OnChangeOrientation);
            }
        }

        void OnDestroy()
        {
            if (ApplicationStatusDetector.IsOrientationRotatable() && SingletonMonoBehaviour<ApplicationStatusDetector>.IsInstantiated())
            {
                SingletonMonoBehaviour<ApplicationStatusDetector>.Instance.OnChangeOrientation.RemoveListener(OnChangeOrientation);
            }
        }

        void OnChangeOrientation(DeviceOrientation orientation)
        {
            ApplySafeArea();
        }

        void ApplySafeArea()
        {
            if (anchorMin.HasValue && anchorMax.HasValue)
            {
                container.anchorMin = anchorMin.Value;
                container.anchorMax = anchorMax.Value;
            }
            else
            {
                anchorMin = container.anchorMin;
                anchorMax = container.anchorMax;
            }

            var area = Screen.safeArea;

            var sMin = area.position;
            var sMax = area.position + area.size;

            // Converts pixels to screen fractions, the unit anchors use: a 2436-pixel-high screen
            // with a safe area from 102 to 2358 gives 0.042 to 0.968.
            sMin.x /= Screen.width;
            sMin.y /= Screen.height;
            sMax.x /= Screen.width;
            sMax.y /= Screen.height;

            // Anchors already inside the safe area stay as they are, and the rest are pulled to
            // its edges, so full-screen anchors of 0 to 1 become 0.042 to 0.968 vertically.
            container.anchorMin = new Vector2(Mathf.Clamp(container.anchorMin.x, sMin.x, sMax.x), Mathf.Clamp(container.anchorMin.y, sMin.y, sMax.y));
            container.anchorMax = new Vector2(Mathf.Clamp(container.anchorMax.x, sMin.x, sMax.x), Mathf.Clamp(container.anchorMax.y, sMin.y, sMax.y));
        }
    }
}
