/*
 * Holds the FAQ documents for the support menu, taken from the option-menu support data; null here
 * hides the FAQ entry.
 */
using GeneratedCommon;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages
{
    public class SupportMenuDialogModel : BindableBase
    {
        public DocumentItem[] DocumentItems { get; private set; }

        public SupportMenuDialogModel(OptionMenuSupport optionMenuSupport)
        {
            DocumentItems = optionMenuSupport.FaqItems;
        }
    }
}
