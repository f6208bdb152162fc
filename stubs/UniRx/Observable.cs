// Stand-in for UniRx: the operators the game calls, handed on to System.Reactive.
// ObserveOnMainThread runs the callbacks in the engine's loop (UnityEngine.Engine).
using System;
using System.Reactive.Linq;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) =>
            System.Reactive.Linq.Observable.Select(source, selector);

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            System.Reactive.Linq.Observable.Create<T>(observer => source.Subscribe(
                value => UnityEngine.Engine.Post(() => observer.OnNext(value)),
                error => UnityEngine.Engine.Post(() => observer.OnError(error)),
                () => UnityEngine.Engine.Post(observer.OnCompleted)));

        /// <summary>On an error of type TException, calls onError and subscribes again after delay, at most retryCount times;
        /// an exception thrown by onError ends the sequence with it.</summary>
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount,
            TimeSpan delay) where TException : Exception
        {
            return System.Reactive.Linq.Observable.Defer(() =>
            {
                var count = 0;
                IObservable<T> self = null;
                self = source.Catch((TException e) =>
                {
                    onError(e);
                    return ++count > retryCount ? System.Reactive.Linq.Observable.Throw<T>(e) : self.DelaySubscription(delay);
                });
                return self;
            });
        }
    }
}
