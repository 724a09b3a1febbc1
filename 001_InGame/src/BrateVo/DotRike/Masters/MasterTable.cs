using System.Collections.Generic;
using System.Linq;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Rows keyed by identity, in data order.
    /// </summary>
    public class MasterTable<T> where T : class
    {
        readonly Dictionary<Identity, T> _items;

        public IEnumerable<T> Items { get; private set; }

        public MasterTable(IEnumerable<T> items, System.Func<T, int> getId)
        {
            Items = items.ToArray();
            _items = new Dictionary<Identity, T>();
            foreach (var item in Items)
            {
                _items[getId(item).ToIdentity()] = item;
            }
        }

        /// <summary>
        /// The row, or null when there is none.
        /// </summary>
        public T GetItem(Identity id)
        {
            T item;
            return _items.TryGetValue(id, out item) ? item : null;
        }
    }
}
