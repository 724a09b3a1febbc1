namespace WelneLio.UI.Controls
{
    /// <summary>
    /// A node of the view tree that carries a data bag. A value asked of a node is looked up in
    /// its own bag, then in the bags of the nodes above it (see CompositeExtensions).
    /// </summary>
    public interface IComposite
    {
    }
}
