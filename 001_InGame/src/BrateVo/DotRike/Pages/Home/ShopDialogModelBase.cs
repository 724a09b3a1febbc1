/*
 * Shared shop view-model logic. It wraps a ShopModel and a character master id, builds ordered
 * content models, and exposes the gold, bag-space and buy calls that the purchase coroutine uses.
 */
using System.Linq;
using System.Collections.Generic;
using WelneLio.ComponentModel;
using WelneLio.Inventories;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    public class ShopDialogModelBase : DisposeOnDetachingBindableBase
    {
        public ShopDialogModelBase(ShopModel shopModel, int characterMasterId)
        {
            ShopModel = shopModel;
            CharacterMasterId = characterMasterId;
        }

        protected ShopModel ShopModel { get; private set; }

        internal int CharacterMasterId { get; private set; }

        protected IEnumerable<ShopContentModel> CreateGoldShopContentModels(IEnumerable<ShopMaster> masters)
        {
            // Keeps only the entries of the given master type, sorts them by Order ascending and
            // wraps each one. The result is lazy, so callers turn it into an array with ToArray.
            return masters.OfType<ShopMasterGold>().OrderBy(x => x.Order).Select(y => new ShopContentModel(ShopModel, y));
        }

        protected IEnumerable<MedalShopContentModel> CreateMedalShopContentModels(IEnumerable<ShopMaster> masters)
        {
            return masters.OfType<ShopMasterMedal>().OrderBy(x => x.Order).Select(y => new MedalShopContentModel(ShopModel, y));
        }

        internal int Gold => ShopModel.Gold.Item;

        internal bool BuyItem(ShopMasterGold master)
        {
            return ShopModel.BuyItem(master);
        }

        /// <summary>
        /// Example: 19 bag items with a capacity of 20 gives true; 20 items gives false, which the
        /// purchase flow treats as a full bag.
        /// </summary>
        internal bool CanBuy => ((IInventory<Item>)ShopModel.BaggageItems).Items.Count() < ShopModel.GetBaggageCapacity(CharacterMasterId);
    }
}
