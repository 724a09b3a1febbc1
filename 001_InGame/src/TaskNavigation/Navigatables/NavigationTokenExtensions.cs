using System.Threading;
using TaskNavigation.Navigatables.Dialogs;
using WelneLio.UI.Controls;

namespace TaskNavigation.Navigatables
{
    /// <summary>
    /// The navigation token in the view tree: pages and dialogs put theirs in their data bag, so
    /// the views under them find it.
    /// </summary>
    public static class NavigationTokenExtensions
    {
        /// <summary>
        /// The navigation token of the nearest page or dialog at or above the node; None when there
        /// is none.
        /// </summary>
        public static CancellationToken GetNavigationToken(this IComposite x)
        {
            return x.GetDataBagValue<CancellationToken>();
        }

        /// <summary>
        /// Gives the token to the nodes that own the bag and those under them. What the bag holds
        /// is tied to the token: when it is cancelled, the dialog group kept there is dropped, so the
        /// next use makes a new one.
        /// </summary>
        public static void PropagateTo(this CancellationToken token, DataBag bag)
        {
            bag.SetValue(token);
            token.Register(() => bag.SetValue<DialogGroup>(null));
        }
    }
}
