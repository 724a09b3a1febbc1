// Stand-in for UniRx: ReactiveCollection<T> (pushing each add and each new count) and ReactiveDictionary<TKey, TValue>
// (pushing each add and each removal). AddRange adds the items one by one, each with its add event.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] private Subject<CollectionAddEvent<T>> m_Add;
        [NonSerialized] private Subject<int> m_CountChanged;
        [NonSerialized] private bool m_Disposed;

        public ReactiveCollection()
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        protected override void ClearItems()
        {
            var beforeCount = Count;
            base.ClearItems();
            if (beforeCount > 0)
            {
                m_CountChanged?.OnNext(Count);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            m_Add?.OnNext(new CollectionAddEvent<T>(index, item));
            m_CountChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            m_CountChanged?.OnNext(Count);
        }

        private IObservable<TEvent> Observe<TEvent>(ref Subject<TEvent> subject)
        {
            if (m_Disposed)
            {
                return Observable.Empty<TEvent>();
            }
            return subject ?? (subject = new Subject<TEvent>());
        }

        /// <summary>The count after each change; with notifyCurrentCount, the current count first.</summary>
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            var changes = Observe(ref m_CountChanged);
            return notifyCurrentCount ? Observable.Defer(() => changes.StartWith(Count)) : changes;
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => Observe(ref m_Add);

        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            m_Add?.OnCompleted();
            m_CountChanged?.OnCompleted();
        }
    }

    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDisposable
    {
        private readonly Dictionary<TKey, TValue> m_Inner;
        [NonSerialized] private Subject<DictionaryAddEvent<TKey, TValue>> m_Add;
        [NonSerialized] private Subject<DictionaryRemoveEvent<TKey, TValue>> m_Remove;
        [NonSerialized] private bool m_Disposed;

        public ReactiveDictionary(IEqualityComparer<TKey> comparer)
        {
            m_Inner = new Dictionary<TKey, TValue>(comparer);
        }

        public TValue this[TKey key]
        {
            get => m_Inner[key];
            set
            {
                var added = !m_Inner.ContainsKey(key);
                m_Inner[key] = value;
                if (added)
                {
                    m_Add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                }
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys => m_Inner.Keys;

        public Dictionary<TKey, TValue>.ValueCollection Values => m_Inner.Values;

        public void Add(TKey key, TValue value)
        {
            m_Inner.Add(key, value);
            m_Add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
        }

        public bool Remove(TKey key)
        {
            if (m_Inner.TryGetValue(key, out var oldValue) && m_Inner.Remove(key))
            {
                m_Remove?.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, oldValue));
                return true;
            }
            return false;
        }

        public bool ContainsKey(TKey key) => m_Inner.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => m_Inner.TryGetValue(key, out value);

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => m_Inner.GetEnumerator();

        private IObservable<TEvent> Observe<TEvent>(ref Subject<TEvent> subject)
        {
            if (m_Disposed)
            {
                return Observable.Empty<TEvent>();
            }
            return subject ?? (subject = new Subject<TEvent>());
        }

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => Observe(ref m_Add);

        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => Observe(ref m_Remove);

        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            m_Add?.OnCompleted();
            m_Remove?.OnCompleted();
        }

    }
}
