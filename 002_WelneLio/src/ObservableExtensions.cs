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
            return source.Subscribe(Observer.Create<T>(_ => onNext()));
        }
    }
}
