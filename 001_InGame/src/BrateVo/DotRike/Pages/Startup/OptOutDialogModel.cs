/*
 * View model for the opt-out dialog, holding an optional privacy policy that supplies the button
 * title and URL.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Startup
{
    public class OptOutDialogModel : BindableBase
    {
        public OptionMenuPrivacyPolicy PrivacyPolicy { get; private set; }

        public OptOutDialogModel(OptionMenuPrivacyPolicy privacyPolicy)
        {
            this.PrivacyPolicy = privacyPolicy;
        }
    }
}
