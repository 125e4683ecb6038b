/*
 * Lets code on any thread queue plain actions or coroutines to run on Unity's main thread during
 * the next Update, LateUpdate or FixedUpdate of this singleton. Each loop has its own
 * ActionContainer. Add appends to it under a lock, and the matching Unity callback empties the
 * queue and runs everything that was in it. The containers are created in AwakeValidly, so the Add
 * methods rely on that having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HyperCasual
{
    public class MainThreadActionContainer : HyperCasual.SingletonMonoBehaviour<MainThreadActionContainer>
    {
        ActionContainer actionContainerOnUpdate;
        ActionContainer actionContainerOnLateUpdate;
        ActionContainer actionContainerOnFixedUpdate;

        protected override void AwakeValidly()
        {
            actionContainerOnUpdate = new ActionContainer(this);
            actionContainerOnLateUpdate = new ActionContainer(this);
            actionContainerOnFixedUpdate = new ActionContainer(this);
        }

        public void AddActionOnUpdate(Action action) => actionContainerOnUpdate.Add(action);
        public void AddActionOnUpdate(IEnumerator action) => actionContainerOnUpdate.Add(action);
        void Update() => actionContainerOnUpdate.Invoke();

        public void AddActionOnLateUpdate(Action action) => actionContainerOnLateUpdate.Add(action);
        public void AddActionOnLateUpdate(IEnumerator action) => actionContainerOnLateUpdate.Add(action);
        void LateUpdate() => actionContainerOnLateUpdate.Invoke();

        public void AddActionOnFixedUpdate(Action action) => actionContainerOnFixedUpdate.Add(action);
        public void AddActionOnFixedUpdate(IEnumerator action) => actionContainerOnFixedUpdate.Add(action);
        void FixedUpdate() => actionContainerOnFixedUpdate.Invoke();

        class ActionContainer
        {
            MonoBehaviour behaviour;
            List<Action> actions = new List<Action>();
            List<Action> copied = new List<Action>();
            /// <summary>
            /// Volatile so Invoke can skip the lock when nothing is queued; the flag is only set
            /// and cleared while the lock is held.
            /// </summary>
            volatile bool hasActions = false;

            public ActionContainer(MonoBehaviour behaviour)
            {
                this.behaviour = behaviour;
            }

            public void Add(Action action)
            {
                if (action is null) return;
                lock (actions)
                {
                    actions.Add(action);
                    hasActions = true;
                }
            }

            public void Add(IEnumerator action)
            {
                if (action is null) return;
                // The coroutine is wrapped in an action, so StartCoroutine runs on the owning
                // behaviour during the main-thread drain rather than on the calling thread.
                Add(() => behaviour.StartCoroutine(action));
            }

            public void Invoke()
            {
                if (!hasActions) return;

                // The queue is copied and cleared under the lock, and the copies run after it is
                // released. The lock is therefore not held while actions run, and anything queued
                // during the run waits for the next drain.
                copied.Clear();
                lock (actions)
                {
                    copied.AddRange(actions);
                    actions.Clear();
                    hasActions = false;
                }
                // An action that throws is logged, and the rest of the copies still run.
                foreach (var action in copied)
                {
                    try { action(); }
                    catch (Exception e) { Debug.LogError(e); }
                }
                copied.Clear();
            }
        }
    }
}
