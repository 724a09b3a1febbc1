// Stand-in for UniRx: the events that ReactiveCollection and ReactiveDictionary push.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public struct CollectionAddEvent<T> : IEquatable<CollectionAddEvent<T>>
    {
        public CollectionAddEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }

        public T Value { get; }

        public bool Equals(CollectionAddEvent<T> other) => Index == other.Index && EqualityComparer<T>.Default.Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is CollectionAddEvent<T> e && Equals(e);

        public override int GetHashCode() => HashCode.Combine(Index, Value);

        public override string ToString() => string.Format("Index:{0} Value:{1}", Index, Value);
    }

    public struct CollectionRemoveEvent<T> : IEquatable<CollectionRemoveEvent<T>>
    {
        public CollectionRemoveEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }

        public T Value { get; }

        public bool Equals(CollectionRemoveEvent<T> other) => Index == other.Index && EqualityComparer<T>.Default.Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is CollectionRemoveEvent<T> e && Equals(e);

        public override int GetHashCode() => HashCode.Combine(Index, Value);

        public override string ToString() => string.Format("Index:{0} Value:{1}", Index, Value);
    }

    public struct CollectionMoveEvent<T> : IEquatable<CollectionMoveEvent<T>>
    {
        public int OldIndex { get; }

        public int NewIndex { get; }

        public T Value { get; }

        public bool Equals(CollectionMoveEvent<T> other) =>
            OldIndex == other.OldIndex && NewIndex == other.NewIndex && EqualityComparer<T>.Default.Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is CollectionMoveEvent<T> e && Equals(e);

        public override int GetHashCode() => HashCode.Combine(OldIndex, NewIndex, Value);

        public override string ToString() => string.Format("OldIndex:{0} NewIndex:{1} Value:{2}", OldIndex, NewIndex, Value);
    }

    public struct CollectionReplaceEvent<T> : IEquatable<CollectionReplaceEvent<T>>
    {
        public CollectionReplaceEvent(int index, T oldValue, T newValue)
        {
            Index = index;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public int Index { get; }

        public T OldValue { get; }

        public T NewValue { get; }

        public bool Equals(CollectionReplaceEvent<T> other) =>
            Index == other.Index && EqualityComparer<T>.Default.Equals(OldValue, other.OldValue) &&
            EqualityComparer<T>.Default.Equals(NewValue, other.NewValue);

        public override bool Equals(object obj) => obj is CollectionReplaceEvent<T> e && Equals(e);

        public override int GetHashCode() => HashCode.Combine(Index, OldValue, NewValue);

        public override string ToString() => string.Format("Index:{0} OldValue:{1} NewValue:{2}", Index, OldValue, NewValue);
    }

    public struct DictionaryAddEvent<TKey, TValue> : IEquatable<DictionaryAddEvent<TKey, TValue>>
    {
        public DictionaryAddEvent(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }

        public bool Equals(DictionaryAddEvent<TKey, TValue> other) =>
            EqualityComparer<TKey>.Default.Equals(Key, other.Key) && EqualityComparer<TValue>.Default.Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is DictionaryAddEvent<TKey, TValue> e && Equals(e);

        public override int GetHashCode() => HashCode.Combine(Key, Value);

        public override string ToString() => string.Format("Key:{0} Value:{1}", Key, Value);
    }

    public struct DictionaryRemoveEvent<TKey, TValue> : IEquatable<DictionaryRemoveEvent<TKey, TValue>>
    {
        public DictionaryRemoveEvent(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }

        public bool Equals(DictionaryRemoveEvent<TKey, TValue> other) =>
            EqualityComparer<TKey>.Default.Equals(Key, other.Key) && EqualityComparer<TValue>.Default.Equals(Value, other.Value);

        public override bool Equals(object obj) => obj is DictionaryRemoveEvent<TKey, TValue> e && Equals(e);

        public override int GetHashCode() => HashCode.Combine(Key, Value);

        public override string ToString() => string.Format("Key:{0} Value:{1}", Key, Value);
    }

    public struct DictionaryReplaceEvent<TKey, TValue> : IEquatable<DictionaryReplaceEvent<TKey, TValue>>
    {
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue)
        {
            Key = key;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public TKey Key { get; }

        public TValue OldValue { get; }

        public TValue NewValue { get; }

        public bool Equals(DictionaryReplaceEvent<TKey, TValue> other) =>
            EqualityComparer<TKey>.Default.Equals(Key, other.Key) && EqualityComparer<TValue>.Default.Equals(OldValue, other.OldValue) &&
            EqualityComparer<TValue>.Default.Equals(NewValue, other.NewValue);

        public override bool Equals(object obj) => obj is DictionaryReplaceEvent<TKey, TValue> e && Equals(e);

        public override int GetHashCode() => HashCode.Combine(Key, OldValue, NewValue);

        public override string ToString() => string.Format("Key:{0} OldValue:{1} NewValue:{2}", Key, OldValue, NewValue);
    }
}
