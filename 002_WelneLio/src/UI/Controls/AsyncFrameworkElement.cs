namespace WelneLio.UI.Controls
{
    /// <summary>
    /// Base of views whose content is filled in after their model arrives. It adds nothing to
    /// CommonView that its subclasses use.
    /// </summary>
    public class AsyncFrameworkElement : CommonView
    {
    }
}
