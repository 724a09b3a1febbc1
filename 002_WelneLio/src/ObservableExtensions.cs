using System;
using System.Reactive;

namespace WelneLio
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Subscribes with a handler that ignores the value.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action onNext)
        {
            if (onNext == null) throw new ArgumentNullException(nameof(onNext));
            return source.Subscribe(Observer.Create<T>(_ => onNext()));
        }

        /// <summary>
        /// Subscribes to an untyped stream with a typed handler; each value is cast to T.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<object> source, Action<T> onNext)
        {
            if (onNext == null) throw new ArgumentNullException(nameof(onNext));
            return source.Subscribe(Observer.Create<object>(x => onNext((T)x)));
        }
    }
}
