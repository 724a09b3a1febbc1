/*
 * Holds the license dialog's title, fixed at construction and never raising change notifications.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home
{
    public class LicenseDialogModel : BindableBase
    {
        public string TitleText { get; private set; }

        public LicenseDialogModel(string title)
        {
            TitleText = title;
        }
    }
}
