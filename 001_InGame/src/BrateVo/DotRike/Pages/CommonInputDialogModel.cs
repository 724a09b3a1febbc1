/*
 * Holds the input dialog's title and placeholder text, both set once in the constructor behind
 * private setters.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages
{
    public class CommonInputDialogModel : BindableBase
    {
        public string TitleText { get; private set; }
        public string DefaultText { get; private set; }

        public CommonInputDialogModel(string titleText, string defaultText)
        {
            TitleText = titleText;
            DefaultText = defaultText;
        }
    }
}
