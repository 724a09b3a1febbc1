// Stand-in for UniRx: ReactiveCollection<T> (pushing each add and each new count) and ReactiveDictionary<TKey, TValue>
// (pushing each add and each removal). AddRange adds the items one by one, each with its add event.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// Only adds and counts are pushed here; UniRx's ReactiveCollection also pushes removes, moves,
    /// replaces and resets, and setting an item by index pushes nothing in this stub.
    /// </summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] private Subject<CollectionAddEvent<T>> m_Add;
        [NonSerialized] private Subject<int> m_CountChanged;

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

        /// <summary>The count after each change; with notifyCurrentCount, the current count first.</summary>
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            var changes = m_CountChanged ?? (m_CountChanged = new Subject<int>());
            return notifyCurrentCount ? Observable.Defer(() => changes.StartWith(Count)) : changes;
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => m_Add ?? (m_Add = new Subject<CollectionAddEvent<T>>());
    }

    [Serializable]
    public class ReactiveDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> m_Inner;
        [NonSerialized] private Subject<DictionaryAddEvent<TKey, TValue>> m_Add;
        [NonSerialized] private Subject<DictionaryRemoveEvent<TKey, TValue>> m_Remove;

        public ReactiveDictionary(IEqualityComparer<TKey> comparer)
        {
            m_Inner = new Dictionary<TKey, TValue>(comparer);
        }

        public TValue this[TKey key]
        {
            get => m_Inner[key];
            // Overwriting a present key pushes nothing here, where UniRx's ReactiveDictionary
            // pushes a replace event.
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

        /// <summary>
        /// Only the remove event is pushed; UniRx also pushes the new count, for which this stub
        /// has no stream.
        /// </summary>
        public bool Remove(TKey key)
        {
            if (!m_Inner.Remove(key, out var oldValue))
            {
                return false;
            }
            m_Remove?.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, oldValue));
            return true;
        }

        public bool ContainsKey(TKey key) => m_Inner.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => m_Inner.TryGetValue(key, out value);

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => m_Inner.GetEnumerator();

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() =>
            m_Add ?? (m_Add = new Subject<DictionaryAddEvent<TKey, TValue>>());

        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() =>
            m_Remove ?? (m_Remove = new Subject<DictionaryRemoveEvent<TKey, TValue>>());
    }
}
