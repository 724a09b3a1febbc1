using WelneLio.UI.Controls;

namespace BrateVo.DotRike.Dialog
{
    /// <summary>
    /// A view that shows dialogs through the dialog group of its page (see DialogExtensions).
    /// </summary>
    public interface IDialogUser : IComposite
    {
    }
}
