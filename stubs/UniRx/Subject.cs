// Replaces UniRx's Unit, Subject and ReactiveProperty: the members this game calls, on the BCL's
// IObservable<T>/IObserver<T>.
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>The value of a stream that only tells that something happened.</summary>
    public struct Unit
    {
        public static readonly Unit Default;
    }

    /// <summary>A stream whose OnNext sends the value to every current subscriber.</summary>
    public class Subject<T> : IObservable<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            // A copy, so a subscriber may subscribe or unsubscribe while it is called.
            foreach (var observer in observers.ToArray()) observer.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Disposer(() => observers.Remove(observer));
        }
    }

    /// <summary>A value whose subscribers get the current value at once, then each change.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly Subject<T> changed = new Subject<T>();
        T value;

        public ReactiveProperty(T initialValue = default) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = changed.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }
    }
}
