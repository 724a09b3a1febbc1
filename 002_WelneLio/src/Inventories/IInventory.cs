using System.Collections.Generic;

namespace WelneLio.Inventories
{
    /// <summary>
    /// A collection of held things.
    /// </summary>
    public interface IInventory<T>
    {
        IEnumerable<T> Items { get; }
    }
}
