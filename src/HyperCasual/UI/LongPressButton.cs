/*
 * Fires onLongPress once a pointer has been held on the button for about one second of frame time.
 * Releasing earlier cancels it. Pointer down starts the count at zero, Update adds frame time to
 * it, and pointer up stops it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HyperCasual.UI
{
    [RequireComponent(typeof(Button))]
    public class LongPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool isPressed;
        private float pressedTime;
        public UnityEvent onLongPress = new UnityEvent();

        private void Update()
        {
            // 長押し判定
            if (isPressed && Time.time >= pressedTime)
            {
                // pressedTime holds the time the pointer has been held so far, built up frame by
                // frame, not a timestamp.
                pressedTime += Time.deltaTime;
                if (pressedTime >= 1.0f)
                {
                    // Cleared before invoking, so the event fires only once per press; the next
                    // press has to go through OnPointerDown again.
                    isPressed = false;

                    if (onLongPress != null)
                    {
                        onLongPress.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// 押されました。
        /// </summary>
        /// <param name="eventData">イベント・データ</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            isPressed = true;
            pressedTime = 0.0f;
        }

        /// <summary>
        /// 離されました。
        /// </summary>
        /// <param name="eventData">イベント・データ</param>
        public void OnPointerUp(PointerEventData eventData)
        {
            isPressed = false;
        }
    }
}
