using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A row of a shop: gold shop rows sell an item for gold, medal shop rows sell a product for
    /// medals, charge shop rows sell a product for money.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(ShopMaster.JsonConverter))]
    public abstract class ShopMaster
    {
        public int Id { get; private set; }

        public ShopMasterType Discriminator { get; private set; }

        public int Order { get; private set; }

        public bool IsNew { get; private set; }

        public abstract IEnumerable<RewardItem> GetRewardItems();

        internal class JsonConverter : DiscriminatedJsonConverter<ShopMaster, ShopMasterType>
        {
            protected override Type GetConcreteType(ShopMasterType discriminator)
            {
                switch (discriminator)
                {
                    case ShopMasterType.Gold: return typeof(ShopMasterGold);
                    case ShopMasterType.Medal: return typeof(ShopMasterMedal);
                    case ShopMasterType.Charge: return typeof(ShopMasterCharge);
                }
                return null;
            }
        }
    }

    public class ShopMasterGold : ShopMaster
    {
        public RewardItem Item { get; private set; }

        public int SellingPrice { get; private set; }

        /// <summary>
        /// Once: the row leaves the lineup after one purchase.
        /// </summary>
        public SellingType SellingType { get; private set; }

        public override IEnumerable<RewardItem> GetRewardItems()
        {
            return new[] { Item };
        }
    }

    public class ShopMasterMedal : ShopMaster
    {
        public int ProductMasterId { get; private set; }

        public ProductMaster ProductMaster { get; internal set; }

        public override IEnumerable<RewardItem> GetRewardItems()
        {
            return ProductMaster.Items ?? Enumerable.Empty<RewardItem>();
        }
    }

    public class ShopMasterCharge : ShopMaster
    {
        public ChargeShopProduct Product { get; private set; }

        /// <summary>
        /// Whether the product was bought; ShopModel keeps it up to date from the save.
        /// </summary>
        public bool IsPurchased { get; internal set; }

        public override IEnumerable<RewardItem> GetRewardItems()
        {
            return Product.ProductMaster.Items ?? Enumerable.Empty<RewardItem>();
        }
    }

    /// <summary>
    /// What a charge shop row sells.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(ChargeShopProduct.JsonConverter))]
    public class ChargeShopProduct
    {
        public ChargeShopProductType Discriminator { get; private set; }

        public int ImageId { get; private set; }

        public int ProductMasterId { get; private set; }

        public ProductMaster ProductMaster { get; internal set; }

        internal class JsonConverter : DiscriminatedJsonConverter<ChargeShopProduct, ChargeShopProductType>
        {
            protected override Type GetConcreteType(ChargeShopProductType discriminator)
            {
                return discriminator == ChargeShopProductType.HeadgearPack ? typeof(ChargeShopProductHeadgearPack) : typeof(Plain);
            }
        }

        /// <summary>
        /// A product with nothing of its own kind.
        /// </summary>
        sealed class Plain : ChargeShopProduct
        {
        }
    }

    /// <summary>
    /// A pack of headgear; headgear already owned is refunded in medals.
    /// </summary>
    public class ChargeShopProductHeadgearPack : ChargeShopProduct
    {
        /// <summary>
        /// Medals given back for each headgear of the pack that is already owned.
        /// </summary>
        public int RefundMedalCount { get; private set; }
    }
}
