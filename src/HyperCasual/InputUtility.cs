/*
 * Makes sure the scene has an EventSystem for UI input, creating one when there is none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace HyperCasual
{
    public static class InputUtility
    {
        /// <summary>
        /// Finds or creates the scene's EventSystem; a threshold of 0 or more becomes its
        /// pixelDragThreshold, a negative one leaves it as it is.
        /// </summary>
        public static void CreateEventSystem(int dragThreshold)
        {
            var eventSystem = Object.FindObjectOfType<EventSystem>();
            if (eventSystem == null)
            {
                eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
            }
            if (dragThreshold >= 0)
            {
                eventSystem.pixelDragThreshold = dragThreshold;
            }
        }
    }
}
