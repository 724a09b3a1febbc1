namespace WelneLio.UI.Controls
{
    /// <summary>
    /// An item view that gives a typed result when it is chosen.
    /// </summary>
    public interface IViewResult<T>
    {
        T Result { get; }
    }
}
