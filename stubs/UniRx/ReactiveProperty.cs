// Stand-in for UniRx: ReactiveProperty<T> and IReadOnlyReactiveProperty<T>. A subscriber gets the current value at
// once, then each change (a set to an equal value notifies nothing). Subject, Unit and the other Rx names come from
// System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        [NonSerialized] private readonly Subject<T> m_Changed = new Subject<T>();
        private T m_Value;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            m_Value = initialValue;
        }

        public T Value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value))
                {
                    return;
                }
                m_Value = value;
                m_Changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(m_Value);
            return m_Changed.Subscribe(observer);
        }

        /// <summary>The property as a plain observable (current value, then changes).</summary>
        public IObservable<T> AsObservable() => System.Reactive.Linq.Observable.Create<T>(o => Subscribe(o));

        public override string ToString() => m_Value == null ? "(null)" : m_Value.ToString();
    }
}
