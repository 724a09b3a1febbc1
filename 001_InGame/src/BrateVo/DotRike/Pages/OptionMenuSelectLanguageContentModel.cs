/*
 * Holds one language option for the selection list: the language master entry and whether it is
 * selected. IsSelected raises a change notification through SetProperty, which the list item view
 * uses to update its toggle.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages
{
    public class OptionMenuSelectLanguageContentModel : BindableBase
    {
        /// <summary>
        /// The event args are created once and reused for every IsSelected change.
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs IsSelectedProperty = new System.ComponentModel.PropertyChangedEventArgs("IsSelected");

        /// <summary>
        /// IsSelected lives in a struct field so that SetProperty can take it by ref.
        /// </summary>
        private NotifyRecord _value;

        public LanguageMaster LanguageMaster { get; private set; }

        /// <summary>
        /// The label is read from the master entry each time, so it has no field of its own.
        /// </summary>
        public string Label => LanguageMaster.Name;

        public OptionMenuSelectLanguageContentModel(LanguageMaster languageMaster, bool isSelected=false)
        {
            LanguageMaster = languageMaster;
            IsSelected = isSelected;
        }

        public bool IsSelected
        {
            get { return _value.IsSelected; }
            set { SetProperty(ref _value.IsSelected, value, IsSelectedProperty); }
        }

        private struct NotifyRecord
        {
            public bool IsSelected;
        }
    }
}
