// Stands in for Unity's UnityEvent family (UnityEngine.Events): persistent calls set up as scene data,
// then listeners added at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    /// <summary>
    /// A call kept as serialized data: a method of target found by name, given the stored argument,
    /// or else the event's own arguments when it takes them.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            object[] args = mode switch
            {
                PersistentListenerMode.Object => new object[] { objectArgument },
                PersistentListenerMode.Int => new object[] { intArgument },
                PersistentListenerMode.Float => new object[] { floatArgument },
                PersistentListenerMode.String => new object[] { stringArgument },
                PersistentListenerMode.Bool => new object[] { boolArgument },
                _ => eventArgs,
            };
            MethodInfo method = null;
            // Unlike Unity, which matches a method by its parameter types, this stub searches from
            // the target's own type up through its bases and takes the first method of that name
            // whose parameter count equals the argument count or is zero, ignoring types; a
            // zero-parameter method is then called with no arguments.
            for (var t = target.GetType(); method == null && t != null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && (m.GetParameters().Length == args.Length || m.GetParameters().Length == 0));
            if (method == null) throw new MissingMethodException(target.GetType().Name, methodName);
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> calls;

        internal void AddPersistentCall(PersistentCall call) => m_PersistentCalls.Add(call);
        protected void Add(Delegate call) => (calls ??= new List<Delegate>()).Add(call);
        protected void Remove(Delegate call) => calls?.RemoveAll(c => c.Equals(call));

        /// <summary>Runs the persistent calls, then hands back the run-time listeners as they stood when the event fired.</summary>
        protected Delegate[] Fire(params object[] args)
        {
            var listeners = calls?.ToArray() ?? new Delegate[0];
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(args);
            return listeners;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction call in Fire()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Fire(arg0)) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Fire(arg0, arg1)) call(arg0, arg1); }
    }
}
