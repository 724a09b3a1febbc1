// Stand-in for UniRx: the events that ReactiveCollection and ReactiveDictionary push.
namespace UniRx
{
    /// <summary>
    /// Unlike UniRx's event structs, these implement no IEquatable and keep the default ToString.
    /// </summary>
    public struct CollectionAddEvent<T>
    {
        public CollectionAddEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }

        public int Index { get; }

        public T Value { get; }
    }

    public struct DictionaryAddEvent<TKey, TValue>
    {
        public DictionaryAddEvent(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
        public DictionaryRemoveEvent(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; }

        public TValue Value { get; }
    }
}
