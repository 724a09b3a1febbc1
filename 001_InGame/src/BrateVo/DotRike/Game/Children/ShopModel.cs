using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using WelneLio.Inventories;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// The shops at home: the gold and medal lineup, the charge shop, and the medals given for
    /// watching advertisements.
    /// </summary>
    public class ShopModel
    {
        readonly GameModel _game;
        readonly Subject<IEnumerable<ShopMaster>> _sellingItemChanged = new Subject<IEnumerable<ShopMaster>>();

        internal ShopModel(GameModel game)
        {
            _game = game;
            SellingItems = new ShopMaster[0];
        }

        SyncResult Data => _game.Data;

        MasterRepository Masters => _game.Masters;

        /// <summary>
        /// The gold and medal shop rows on sale, in order; a row sold once leaves after it is
        /// bought.
        /// </summary>
        public IEnumerable<ShopMaster> SellingItems { get; private set; }

        public IObservable<IEnumerable<ShopMaster>> SellingItemChanged => _sellingItemChanged;

        public InventoryItem<int> Gold => _game.ItemModel.Gold;

        public InventoryItem<int> Medal => _game.ItemModel.Medal;

        public IInventory<Item> BaggageItems => _game.ItemModel.BaggageItems;

        public int TotalDungeonPlayTimeSeconds => Data.TotalDungeonPlayTimeSeconds;

        public int GetBaggageCapacity(int characterMasterId)
        {
            return _game.CharacterModel.GetBaggageCapacity(characterMasterId);
        }

        /// <summary>
        /// Makes the lineup again.
        /// </summary>
        public void UpdateLineup()
        {
            SellingItems = Masters.Shops
                .Where(x => x is ShopMasterGold || x is ShopMasterMedal)
                .Where(x => !IsSoldOut(x))
                .OrderBy(x => x.Order)
                .ToArray();
            _sellingItemChanged.OnNext(SellingItems);
        }

        /// <summary>
        /// The charge shop rows, each telling whether its product was bought.
        /// </summary>
        public IEnumerable<ShopMasterCharge> GetChargeShopSellingItems()
        {
            var items = Masters.Shops.OfType<ShopMasterCharge>().OrderBy(x => x.Order).ToArray();
            foreach (var item in items)
            {
                item.IsPurchased = _game.ProductModel.IsPurchased(item.Product.ProductMaster);
            }
            return items;
        }

        /// <summary>
        /// Buys a gold shop row into the bag; false, buying nothing, when the gold is short.
        /// </summary>
        public bool BuyItem(ShopMasterGold master)
        {
            if (Data.Gold < master.SellingPrice || IsSoldOut(master))
            {
                return false;
            }
            Data.Gold -= master.SellingPrice;
            _game.ItemModel.AddToBaggage(_game.ItemModel.NewItem(master.Item.ItemMaster, master.Item.Value));
            if (master.SellingType == SellingType.Once)
            {
                Data.BoughtOnceShopIds.Add(master.Id);
            }
            _game.Save();
            _game.ItemModel.Refresh();
            UpdateLineup();
            return true;
        }

        /// <summary>
        /// Whether the player has someone to use the row's goods: headgear needs an unlocked
        /// character.
        /// </summary>
        public bool CanEquipShopItem(ShopMaster master)
        {
            var hasHeadgear = master.GetRewardItems().Any(x => x.ItemMaster.Type == ItemCategoryType.Headgear);
            return !hasHeadgear || _game.CharacterModel.UnlockedCharacterIds.Item.Any();
        }

        /// <summary>
        /// The headgear of a pack the player already owns, and the medals they are refunded with.
        /// </summary>
        public int GetDuplicateHeadgears(ChargeShopProductHeadgearPack item, out RewardItem[] rewards)
        {
            rewards = (item.ProductMaster.Items ?? Enumerable.Empty<RewardItem>())
                .Where(x => x.ItemMaster.Type == ItemCategoryType.Headgear && Data.HeadgearItemMasterIds.Contains(x.ItemMasterId))
                .ToArray();
            return rewards.Length * item.RefundMedalCount;
        }

        /// <summary>
        /// Whether each advertisement of the current campaign was watched.
        /// </summary>
        public IEnumerable<bool> GetAdViewers()
        {
            StartCampaignIfOver();
            return Data.WatchedAds.ToArray();
        }

        /// <summary>
        /// An advertisement was watched to its end: its medals are given, up to the limit.
        /// </summary>
        public void WatchedAd(int index)
        {
            StartCampaignIfOver();
            if (index < 0 || index >= Data.WatchedAds.Count || Data.WatchedAds[index])
            {
                return;
            }
            Data.WatchedAds[index] = true;
            var setting = Masters.ShopSettingMaster;
            var medal = Math.Min(setting.TotalMedalUpperLimit, Data.Medal + setting.AdRewardMedalCount);
            _game.Save();
            _game.ItemModel.AddMedal(medal - Data.Medal);
        }

        public void ClearWatchedAd()
        {
            Data.WatchedAds.Clear();
            Data.AdCampaignEnd = null;
            _game.Save();
        }

        /// <summary>
        /// When the advertisements can be watched again.
        /// </summary>
        public bool TryGetNextCampaignTime(out DateTimeOffset nextCampaignTime)
        {
            StartCampaignIfOver();
            nextCampaignTime = Data.AdCampaignEnd ?? DateTimeOffset.UtcNow;
            return Data.AdCampaignEnd.HasValue;
        }

        void StartCampaignIfOver()
        {
            var setting = Masters.ShopSettingMaster;
            if (Data.AdCampaignEnd.HasValue && Data.AdCampaignEnd.Value > DateTimeOffset.UtcNow && Data.WatchedAds.Count == setting.AdViewerCount)
            {
                return;
            }
            Data.WatchedAds = Enumerable.Repeat(false, setting.AdViewerCount).ToList();
            Data.AdCampaignEnd = DateTimeOffset.UtcNow.AddHours(Math.Max(1, setting.AdCampaignHours));
            _game.Save();
        }

        bool IsSoldOut(ShopMaster master)
        {
            var gold = master as ShopMasterGold;
            return gold != null && gold.SellingType == SellingType.Once && Data.BoughtOnceShopIds.Contains(gold.Id);
        }

        internal void Refresh()
        {
            UpdateLineup();
        }
    }
}
