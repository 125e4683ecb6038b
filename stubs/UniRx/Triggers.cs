// Replaces UniRx.Triggers' OnDestroyAsObservable: a small component whose OnDestroy fires the stream.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>A stream that sends once when the GameObject is destroyed.</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) =>
            gameObject.AddComponent<ObservableDestroyTrigger>().destroyed;
    }

    /// <summary>Sends on its stream when its GameObject is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly Subject<Unit> destroyed = new Subject<Unit>();

        void OnDestroy() => destroyed.OnNext(Unit.Default);
    }
}
