namespace WelneLio.UI.Controls.Extensions
{
    /// <summary>
    /// The view-model base under the name these views import; it is GeneratedCommon's BindableBase.
    /// </summary>
    public abstract class BindableBase : GeneratedCommon.Data.BindableBase
    {
    }
}
