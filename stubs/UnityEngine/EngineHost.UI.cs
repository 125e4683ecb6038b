// Stands in for the part of the Unity engine that turns touches into UI events: the host's pointer
// calls (part 2 of the host API) and the persistent listeners a scene would hold.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Calls send on every active and enabled component of target that handles T.</summary>
        static void Send<T>(GameObject target, Action<T> send)
        {
            if (!target.activeInHierarchy) return;
            foreach (var c in target.GetComponentsInChildren<Component>(true))
                if (c.gameObject == target && c is T handler && !(c is Behaviour b && !b.enabled)) send(handler);
        }

        static PointerEventData Press(GameObject target)
        {
            Vector2 at = target.transform.position;
            return new PointerEventData(EventSystem.current) { position = at, pressPosition = at };
        }

        /// <summary>A tap on target: pointer down, up, then click (a Button fires onClick).</summary>
        public static void Click(GameObject target)
        {
            var data = Press(target);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>A press on target moved by delta pixels: pointer down, begin drag, one drag of delta, pointer up, end drag.</summary>
        public static void Swipe(GameObject target, Vector2 delta)
        {
            var data = Press(target);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            data.position += delta;
            data.delta = delta;
            Send<IDragHandler>(target, h => h.OnDrag(data));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
        }

        /// <summary>A persistent call to target's method of that name, given the event's own arguments (if it takes any).</summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName) =>
            unityEvent.AddPersistentCall(new PersistentCall { target = target, methodName = methodName });

        /// <summary>A persistent call to target's method of that name with a fixed argument: int, float, string, bool or Object.</summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName, object argument)
        {
            var call = new PersistentCall { target = target, methodName = methodName };
            switch (argument)
            {
                case int i: call.mode = PersistentListenerMode.Int; call.intArgument = i; break;
                case float f: call.mode = PersistentListenerMode.Float; call.floatArgument = f; break;
                case string s: call.mode = PersistentListenerMode.String; call.stringArgument = s; break;
                case bool b: call.mode = PersistentListenerMode.Bool; call.boolArgument = b; break;
                default: call.mode = PersistentListenerMode.Object; call.objectArgument = (Object)argument; break;
            }
            unityEvent.AddPersistentCall(call);
        }
    }
}
