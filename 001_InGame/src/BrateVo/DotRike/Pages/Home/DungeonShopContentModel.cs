using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using System.Linq;

namespace BrateVo.DotRike.Pages.Home
{
    /// <summary>
    /// A row of the in-dungeon shop: a medal product, shown by the medal shop's row view. Item holds
    /// what the row hands over when it is picked.
    /// </summary>
    public class DungeonShopContentModel : MedalShopContentModel
    {
        public InventoryItem<RewardItem> Item { get; private set; }

        public DungeonShopContentModel(ProductModel productModel, ShopMasterMedal master) : base(null, master)
        {
            Item = new InventoryItem<RewardItem>(master.GetRewardItems().FirstOrDefault());
        }
    }
}
