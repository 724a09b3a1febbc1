// Stand-in for UniRx: ReactiveProperty<T>, ReadOnlyReactiveProperty<T> and their interfaces. A subscriber gets the
// current value at once, then each change (a set to an equal value notifies nothing, SetValueAndForceNotify always
// notifies). Subject, Unit and the other Rx names come from System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }

        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        [NonSerialized] private readonly Subject<T> m_Changed = new Subject<T>();
        [NonSerialized] private bool m_Disposed;
        private T m_Value;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            m_Value = initialValue;
        }

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public bool HasValue => true;

        public T Value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer.Equals(m_Value, value))
                {
                    return;
                }
                SetValue(value);
                if (!m_Disposed)
                {
                    m_Changed.OnNext(value);
                }
            }
        }

        protected virtual void SetValue(T value) => m_Value = value;

        public void SetValueAndForceNotify(T value)
        {
            SetValue(value);
            if (!m_Disposed)
            {
                m_Changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (m_Disposed)
            {
                observer.OnCompleted();
                return System.Reactive.Disposables.Disposable.Empty;
            }
            observer.OnNext(m_Value);
            return m_Changed.Subscribe(observer);
        }

        /// <summary>The property as a plain observable (current value, then changes).</summary>
        public IObservable<T> AsObservable() => System.Reactive.Linq.Observable.Create<T>(o => Subscribe(o));

        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            m_Changed.OnCompleted();
            m_Changed.Dispose();
        }

        public override string ToString() => m_Value == null ? "(null)" : m_Value.ToString();
    }

    /// <summary>Follows a source: its last value, pushed on to subscribers (the current one first).</summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly Subject<T> m_Changed = new Subject<T>();
        private readonly IDisposable m_SourceSubscription;
        private readonly bool m_DistinctUntilChanged;
        private T m_Value;
        private bool m_HasValue;

        public ReadOnlyReactiveProperty(IObservable<T> source) : this(source, true)
        {
        }

        public ReadOnlyReactiveProperty(IObservable<T> source, bool distinctUntilChanged)
        {
            m_DistinctUntilChanged = distinctUntilChanged;
            m_SourceSubscription = source.Subscribe(new SourceObserver(this));
        }

        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue) : this(source, initialValue, true)
        {
        }

        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue, bool distinctUntilChanged)
        {
            m_Value = initialValue;
            m_HasValue = true;
            m_DistinctUntilChanged = distinctUntilChanged;
            m_SourceSubscription = source.Subscribe(new SourceObserver(this));
        }

        public T Value => m_Value;

        public bool HasValue => m_HasValue;

        private void Push(T value)
        {
            if (m_HasValue && m_DistinctUntilChanged && EqualityComparer<T>.Default.Equals(m_Value, value))
            {
                return;
            }
            m_Value = value;
            m_HasValue = true;
            m_Changed.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (m_HasValue)
            {
                observer.OnNext(m_Value);
            }
            return m_Changed.Subscribe(observer);
        }

        public void Dispose()
        {
            m_SourceSubscription?.Dispose();
            m_Changed.OnCompleted();
        }

        public override string ToString() => m_Value == null ? "(null)" : m_Value.ToString();

        private sealed class SourceObserver : IObserver<T>
        {
            private readonly ReadOnlyReactiveProperty<T> m_Parent;

            public SourceObserver(ReadOnlyReactiveProperty<T> parent)
            {
                m_Parent = parent;
            }

            public void OnNext(T value) => m_Parent.Push(value);

            public void OnError(Exception error) => m_Parent.m_Changed.OnError(error);

            public void OnCompleted() => m_Parent.m_Changed.OnCompleted();
        }
    }

    public static class ReactivePropertyExtensions
    {
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue) =>
            new ReadOnlyReactiveProperty<T>(source, initialValue);
    }
}
