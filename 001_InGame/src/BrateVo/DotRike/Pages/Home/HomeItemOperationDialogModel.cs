/*
 * Holds the facts about one item for the operation dialog, set once in the constructor. It also
 * offers a comparison text computed on each read from the item and the ItemModel passed in.
 */
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    public class HomeItemOperationDialogModel : GeneratedCommon.Data.BindableBase
    {
        ItemModel _itemModel;

        public HomeItemOperationDialogModel(ItemModel itemModel, Item item, bool canEquip, bool isEquipped, ItemStorageType selectionType)
        {
            _itemModel = itemModel;

            Item = item;
            CanEquip = canEquip;
            IsEquipped = isEquipped;
            SelectionType = selectionType;
        }

        public Item Item { get; private set; }

        public bool CanEquip { get; private set; }

        public bool IsEquipped { get; private set; }
        
        /// <summary>
        /// Recomputed on every access, so it reflects the ItemModel's state at the time of the
        /// read.
        /// </summary>
        public string ComparisonText => Item.GetComparisonText(_itemModel);
        
        public ItemStorageType SelectionType { get; private set; }
    }
}
