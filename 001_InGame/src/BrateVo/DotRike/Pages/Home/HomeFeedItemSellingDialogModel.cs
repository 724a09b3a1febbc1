/*
 * Wraps a sequence of items as an array of row models for the selling dialog, stored in a
 * notifying property.
 */
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home
{
    public class HomeFeedItemSellingDialogModel : BindableBase
    {
        public HomeFeedItemSellingDialogModel(IEnumerable<Item> items)
        {
            // The sequence is enumerated once, and an empty sequence gives an empty array. The
            // assignment goes through the setter and SetProperty.
            ContentModels = items.Select(x => new HomeFeedItemSellingContentModel(x)).ToArray();
        }

        NotifyRecord _value;

        /// <summary>
        /// The event args are cached, so every change notification reuses one instance.
        /// </summary>
        static readonly System.ComponentModel.PropertyChangedEventArgs ContentModelsProperty = new(nameof(ContentModels));

        public HomeFeedItemSellingContentModel[] ContentModels
        {
            get
            {
                return _value.ContentModels;
            }
            set
            {
                SetProperty(ref _value.ContentModels, value, ContentModelsProperty);
            }
        }

        struct NotifyRecord
        {
            public HomeFeedItemSellingContentModel[] ContentModels;
        }
    }
}
