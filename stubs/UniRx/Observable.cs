// Replaces UniRx's Observable operators and Subscribe extension that this game calls. Delay counts
// game (scaled) time and DelayFrame/TimerFrame count frames, both on the engine's frame loop
// through FrameLoop.
using System;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>One stream of the values of all the given streams.</summary>
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] others) =>
            new Stream<T>(observer =>
            {
                var subscriptions = others.Prepend(first).Select(source => source.Subscribe(observer)).ToArray();
                return new Disposer(() => Array.ForEach(subscriptions, s => s.Dispose()));
            });

        /// <summary>Sends each value once dueTime of game time has passed.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Later(source, () => { var left = dueTime.TotalSeconds; return () => (left -= Time.deltaTime) <= 0; });

        /// <summary>Sends each value frameCount frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount) =>
            Later(source, () => { var left = frameCount; return () => --left <= 0; });

        /// <summary>Sends 0 once, dueTimeFrameCount frames after the subscription.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount) =>
            new Stream<long>(observer => { observer.OnNext(0); return new Disposer(null); }).DelayFrame(dueTimeFrameCount);

        // Sends each value of source on the frame when the countdown made for it says the time is up.
        static IObservable<T> Later<T>(IObservable<T> source, Func<Func<bool>> countdown) =>
            new Stream<T>(observer => source.Subscribe(value =>
            {
                var due = countdown();
                FrameLoop.Add(() =>
                {
                    if (!due()) return false;
                    observer.OnNext(value);
                    return true;
                });
            }));
    }

    public static class ObservableExtensions
    {
        /// <summary>Calls onNext with each value of the stream.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new Observer<T>(onNext));
    }

    /// <summary>A stream made from its subscribe function.</summary>
    sealed class Stream<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public Stream(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    /// <summary>An observer that hands each value to a delegate.</summary>
    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        public Observer(Action<T> onNext) { this.onNext = onNext; }
        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    /// <summary>Ends a subscription by running the given action.</summary>
    sealed class Disposer : IDisposable
    {
        readonly Action dispose;
        public Disposer(Action dispose) { this.dispose = dispose; }
        public void Dispose() => dispose?.Invoke();
    }
}
