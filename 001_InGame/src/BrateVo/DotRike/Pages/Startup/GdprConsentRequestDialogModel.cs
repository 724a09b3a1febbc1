/*
 * Finds the first option-menu master item whose discriminator is PrivacyPolicy and casts it; with
 * no match, PrivacyPolicy is null.
 */
using GeneratedCommon.Data;
using System.Linq;

namespace BrateVo.DotRike.Pages.Startup
{
    public class GdprConsentRequestDialogModel : BindableBase
    {
        public OptionMenuPrivacyPolicy PrivacyPolicy { get; private set; }

        public GdprConsentRequestDialogModel(MasterRepository masters)
        {
            PrivacyPolicy = (OptionMenuPrivacyPolicy)masters.OptionMenuSettingMaster.Items
                .FirstOrDefault(x => x.Discriminator == OptionMenuType.PrivacyPolicy);
        }
    }
}
