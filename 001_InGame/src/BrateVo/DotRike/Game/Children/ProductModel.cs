using System.Linq;
using UnityEngine.Purchasing;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// Buying products. What a product gives is given only when its payment is confirmed: by the
    /// store for money (Purchase, called once the store has confirmed it), or by taking its gold
    /// or medal price from the player.
    /// </summary>
    public class ProductModel
    {
        readonly GameModel _game;

        public InventoryItem<int> Gold => _game.ItemModel.Gold;

        public InventoryItem<int> Medal => _game.ItemModel.Medal;

        internal ProductModel(GameModel game)
        {
            _game = game;
        }

        /// <summary>
        /// Gives the product the store has confirmed as paid.
        /// </summary>
        public void Purchase(int productMasterId)
        {
            var product = _game.Masters.GetProduct(productMasterId);
            if (product == null)
            {
                return;
            }
            Grant(product);
        }

        /// <summary>
        /// Pays the product's gold price and gives it; false when it has no gold price or the
        /// player lacks the gold.
        /// </summary>
        public bool PurchaseWithGold(ProductMaster productMaster)
        {
            var price = productMaster.Price as PriceGold;
            if (price == null || _game.ItemModel.Gold.Item < price.Value)
            {
                return false;
            }
            _game.ItemModel.AddGold(-price.Value);
            Grant(productMaster);
            return true;
        }

        /// <summary>
        /// Pays the product's medal price and gives it; false when it has no medal price or the
        /// player lacks the medals.
        /// </summary>
        public bool PurchaseWithMedal(ProductMaster productMaster)
        {
            var price = productMaster.Price as PriceMedal;
            if (price == null || !PurchaseWithMedal(price))
            {
                return false;
            }
            Grant(productMaster);
            return true;
        }

        /// <summary>
        /// Takes a medal price; false when the player lacks the medals.
        /// </summary>
        public bool PurchaseWithMedal(Price price)
        {
            if (price == null || _game.ItemModel.Medal.Item < price.Value)
            {
                return false;
            }
            _game.ItemModel.AddMedal(-price.Value);
            return true;
        }

        /// <summary>
        /// Whether a confirmed purchase of the product exists.
        /// </summary>
        internal bool IsPurchased(ProductMaster productMaster)
        {
            return productMaster != null && _game.Data.PurchasedProductIds.Contains(productMaster.Id);
        }

        void Grant(ProductMaster product)
        {
            // Only a kept product is recorded as bought; a consumable is used up by what it gives.
            if (product.ProductType != ProductType.Consumable)
            {
                _game.Data.PurchasedProductIds.Add(product.Id);
            }
            foreach (var reward in product.Items ?? Enumerable.Empty<RewardItem>())
            {
                _game.ItemModel.Receive(reward, isPurchased: true);
            }
            _game.Save();
            _game.ItemModel.OnProductPurchased(product);
            _game.CharacterModel.Refresh();
            _game.DungeonModel.Refresh();
            _game.ShopModel.Refresh();
            _game.HomeModel.Refresh();
            _game.ExpeditionModel.OnProductPurchased();
        }
    }
}
