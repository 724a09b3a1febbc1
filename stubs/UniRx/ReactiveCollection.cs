// Stand-in for UniRx: ReactiveCollection<T> and ReactiveDictionary<TKey, TValue>, pushing an event for each change
// (add, remove, replace, move, reset, count). AddRange adds the items one by one, each with its add event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] private Subject<CollectionAddEvent<T>> m_Add;
        [NonSerialized] private Subject<CollectionRemoveEvent<T>> m_Remove;
        [NonSerialized] private Subject<CollectionReplaceEvent<T>> m_Replace;
        [NonSerialized] private Subject<CollectionMoveEvent<T>> m_Move;
        [NonSerialized] private Subject<Unit> m_Reset;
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
            m_Reset?.OnNext(Unit.Default);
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
            var item = this[index];
            base.RemoveItem(index);
            m_Remove?.OnNext(new CollectionRemoveEvent<T>(index, item));
            m_CountChanged?.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            var oldItem = this[index];
            base.SetItem(index, item);
            m_Replace?.OnNext(new CollectionReplaceEvent<T>(index, oldItem, item));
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
            m_Remove?.OnCompleted();
            m_Replace?.OnCompleted();
            m_Move?.OnCompleted();
            m_Reset?.OnCompleted();
            m_CountChanged?.OnCompleted();
        }
    }

    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary, IDisposable
    {
        private readonly Dictionary<TKey, TValue> m_Inner;
        [NonSerialized] private Subject<DictionaryAddEvent<TKey, TValue>> m_Add;
        [NonSerialized] private Subject<DictionaryRemoveEvent<TKey, TValue>> m_Remove;
        [NonSerialized] private Subject<DictionaryReplaceEvent<TKey, TValue>> m_Replace;
        [NonSerialized] private Subject<Unit> m_Reset;
        [NonSerialized] private Subject<int> m_CountChanged;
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
                if (m_Inner.TryGetValue(key, out var oldValue))
                {
                    m_Inner[key] = value;
                    m_Replace?.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, oldValue, value));
                }
                else
                {
                    m_Inner[key] = value;
                    m_Add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                    m_CountChanged?.OnNext(Count);
                }
            }
        }

        public int Count => m_Inner.Count;

        public Dictionary<TKey, TValue>.KeyCollection Keys => m_Inner.Keys;

        public Dictionary<TKey, TValue>.ValueCollection Values => m_Inner.Values;

        public void Add(TKey key, TValue value)
        {
            m_Inner.Add(key, value);
            m_Add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
            m_CountChanged?.OnNext(Count);
        }

        public void Clear()
        {
            var beforeCount = Count;
            m_Inner.Clear();
            m_Reset?.OnNext(Unit.Default);
            if (beforeCount > 0)
            {
                m_CountChanged?.OnNext(Count);
            }
        }

        public bool Remove(TKey key)
        {
            if (m_Inner.TryGetValue(key, out var oldValue) && m_Inner.Remove(key))
            {
                m_Remove?.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, oldValue));
                m_CountChanged?.OnNext(Count);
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
            m_Replace?.OnCompleted();
            m_Reset?.OnCompleted();
            m_CountChanged?.OnCompleted();
        }

        // ---- interface plumbing ----

        ICollection<TKey> IDictionary<TKey, TValue>.Keys => m_Inner.Keys;

        ICollection<TValue> IDictionary<TKey, TValue>.Values => m_Inner.Values;

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Inner).Contains(item);

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Inner).CopyTo(array, arrayIndex);

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            if (m_Inner.TryGetValue(item.Key, out var v) && EqualityComparer<TValue>.Default.Equals(v, item.Value))
            {
                return Remove(item.Key);
            }
            return false;
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => m_Inner.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_Inner.GetEnumerator();

        object IDictionary.this[object key]
        {
            get => this[(TKey)key];
            set => this[(TKey)key] = (TValue)value;
        }

        bool IDictionary.IsFixedSize => false;

        bool IDictionary.IsReadOnly => false;

        ICollection IDictionary.Keys => m_Inner.Keys;

        ICollection IDictionary.Values => m_Inner.Values;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => ((ICollection)m_Inner).SyncRoot;

        void IDictionary.Add(object key, object value) => Add((TKey)key, (TValue)value);

        bool IDictionary.Contains(object key) => key is TKey k && ContainsKey(k);

        IDictionaryEnumerator IDictionary.GetEnumerator() => ((IDictionary)m_Inner).GetEnumerator();

        void IDictionary.Remove(object key) => Remove((TKey)key);

        void ICollection.CopyTo(Array array, int index) => ((ICollection)m_Inner).CopyTo(array, index);
    }
}
