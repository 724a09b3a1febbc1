/*
 * Wraps saved player values in Rx subjects so that views can react to changes. InventoryItem<T>
 * holds one value and reports the old and new values only when Set brings a value unequal to the
 * current one. Inventory<T> holds an array snapshot and reports on every Set. Both Set methods are
 * internal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using WelneLio.Inventories;

namespace BrateVo.DotRike.Game
{
    /// <summary>
    /// One saved value of the player (gold, medals, a flag, the expedition under way) that tells
    /// when it changes.
    /// </summary>
    public class InventoryItem<T>
    {
        readonly Subject<IInventoryItemChangedArg<T>> _changed = new Subject<IInventoryItemChangedArg<T>>();

        public T Item { get; private set; }

        public IObservable<IInventoryItemChangedArg<T>> Changed => _changed;

        public InventoryItem(T item)
        {
            Item = item;
        }

        /// <summary>
        /// The new value after each change.
        /// </summary>
        public IObservable<T> ItemUpdated()
        {
            return _changed.Select(_ => Item);
        }

        internal void Set(T item)
        {
            // Default equality applies here. For a class with no Equals override, such as
            // ExpeditionCompleteInstantlyLog, a new instance with the same values still counts as
            // a change.
            if (EqualityComparer<T>.Default.Equals(Item, item))
            {
                return;
            }
            var old = Item;
            // Item is assigned before OnNext so that any subscriber, including ItemUpdated's
            // Select, reads the new value.
            Item = item;
            _changed.OnNext(new InventoryItemChangedArg<T>(old, item));
        }
    }

    /// <summary>
    /// Things the player holds, that tell when they change.
    /// </summary>
    public class Inventory<T> : IInventory<T>
    {
        readonly Subject<IInventoryItemChangedArg<T>> _changed = new Subject<IInventoryItemChangedArg<T>>();
        T[] _items;

        public IEnumerable<T> Items => _items;

        public IObservable<IInventoryItemChangedArg<T>> Changed => _changed;

        public Inventory(IEnumerable<T> items)
        {
            _items = (items ?? Enumerable.Empty<T>()).ToArray();
        }

        internal void Set(IEnumerable<T> items)
        {
            _items = (items ?? Enumerable.Empty<T>()).ToArray();
            // Every Set notifies, even when the items are equal, and the argument carries only
            // default values, so listeners must reread Items.
            _changed.OnNext(new InventoryItemChangedArg<T>(default(T), default(T)));
        }
    }

    public class InventoryItemChangedArg<T> : IInventoryItemChangedArg<T>
    {
        public T OldItem { get; private set; }

        public T Item { get; private set; }

        public InventoryItemChangedArg(T oldItem, T item)
        {
            OldItem = oldItem;
            Item = item;
        }
    }
}
