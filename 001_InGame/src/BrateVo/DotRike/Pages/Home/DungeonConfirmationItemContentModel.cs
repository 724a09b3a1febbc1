/*
 * Pairs an item with whether it is equipped; the flag is fixed when the model is built and does
 * not follow later equipment changes.
 */
using System.Linq;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Common.Thumbnail;
using GeneratedCommon.Data;
namespace BrateVo.DotRike.Pages.Home
{
    public partial class DungeonConfirmationItemContentModel : GeneratedCommon.Data.BindableBase
    {
        public Item Item { get; private set; }

        public bool IsEquiped { get; private set; }

        public DungeonConfirmationItemContentModel(ItemModel itemModel, Item item) : base()
        {
            this.Item = item;
            // True only when the item's Id appears in the equipped-ID list at construction time.
            this.IsEquiped = itemModel.EquippedItemIds.Items.Contains(item.Id);
        }
    }
}
