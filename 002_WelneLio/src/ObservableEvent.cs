using System;
using System.Reactive;

namespace WelneLio
{
    /// <summary>
    /// An event stream of a view. Its Subscribe overloads are its own, so handlers can be given as
    /// lambdas without any import: one taking the value, one taking the value cast to a chosen
    /// type, and one ignoring it.
    /// </summary>
    public class ObservableEvent<T> : IObservable<T>
    {
        private readonly IObservable<T> _source;

        public ObservableEvent(IObservable<T> source)
        {
            _source = source;
        }

        public IDisposable Subscribe(IObserver<T> observer) => _source.Subscribe(observer);

        public IDisposable Subscribe(Action<T> onNext) => _source.Subscribe(Observer.Create(onNext));

        /// <summary>
        /// Each value is cast to TValue.
        /// </summary>
        public IDisposable Subscribe<TValue>(Action<TValue> onNext) => _source.Subscribe(Observer.Create<T>(x => onNext((TValue)(object)x)));

        public IDisposable Subscribe(Action onNext) => _source.Subscribe(Observer.Create<T>(_ => onNext()));
    }
}
