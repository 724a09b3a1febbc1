namespace WelneLio.Inventories
{
    /// <summary>
    /// Sent when a held thing of type T has changed.
    /// </summary>
    public interface IInventoryItemChangedArg<T>
    {
        /// <summary>
        /// The thing as the change left it.
        /// </summary>
        T Item { get; }
    }
}
