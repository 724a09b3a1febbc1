/*
 * Derives everything the selling dialog needs from a fixed item array at construction: one row
 * model per item, whether any item is among the ItemModel's equipped ids, and the summed selling
 * price. Only ContentModels raises change notifications; the flag and the total are set once.
 */
using System.Linq;
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;
using UnityEngine;
using System.ComponentModel;

namespace BrateVo.DotRike.Pages.Home
{
    public partial class HomeItemSellingDialogModel : DisposeOnDetachingBindableBase
    {
        public bool ContainsEquippedItem { get; private set; }

        public long TotalPrice { get; private set; }

        public HomeItemSellingDialogModel(ItemModel itemModel, Item[] items)
        {
            ContentModels = items.Select(x => new HomeItemSellingContentModel(x)).ToArray();
            ContainsEquippedItem = items.Any(x => itemModel.EquippedItemIds.Items.Contains(x.Id));
            // An empty array gives a total of 0 and a ContainsEquippedItem of false.
            TotalPrice = items.Sum(x => x.ItemMaster.GetSellingPrice(x.Value));
        }
    }

    public partial class HomeItemSellingDialogModel
    {
        static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs("ContentModels");
        

        private struct NotifyRecord
        {
            public HomeItemSellingContentModel[] ContentModels;
        }

        NotifyRecord _value;

        public HomeItemSellingContentModel[] ContentModels
        {
            get { return _value.ContentModels; }
            set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
        }
    }
}
