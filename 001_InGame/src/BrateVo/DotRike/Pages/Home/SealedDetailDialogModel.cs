/*
 * Carries a single SealType for the seal detail dialog. It is fixed at construction and raises no
 * change notifications.
 */
using BrateVo.DotRike.Game.Children;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;

namespace BrateVo.DotRike.Pages.Home
{
    public class SealedDetailDialogModel : DisposeOnDetachingBindableBase
    {
        public SealType Sealed { get; private set; }

        public SealedDetailDialogModel(SealType sealType)
        {
            Sealed = sealType;
        }
    }
}
