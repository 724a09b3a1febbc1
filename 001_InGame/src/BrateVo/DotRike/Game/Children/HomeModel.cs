using System;
using System.Collections.Generic;
using System.Linq;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// The home hub's own state: ad removal and the EXP boost (both paid), the trophy, gifts, the
    /// fairy's dramas, the review request and the option menu.
    /// </summary>
    public class HomeModel
    {
        readonly GameModel _game;

        /// <summary>
        /// True once the ad removal product is bought.
        /// </summary>
        public InventoryItem<bool> HideAdBanner { get; private set; }

        public InventoryItem<bool?> IsAcquiredTrophy { get; private set; }

        public InventoryItem<bool?> IsBoosting { get; private set; }

        internal HomeModel(GameModel game)
        {
            _game = game;
            HideAdBanner = new InventoryItem<bool>(false);
            IsAcquiredTrophy = new InventoryItem<bool?>(null);
            IsBoosting = new InventoryItem<bool?>(null);
        }

        SyncResult Data => _game.Data;

        HomeSettingMaster Setting => _game.Masters.HomeSettingMaster;

        bool IsHideAdBannerPurchased => _game.ProductModel.IsPurchased(Setting.HideAdBannerProductMaster);

        /// <summary>
        /// Whether the boost product was bought (the boost then needs no advertisement).
        /// </summary>
        public bool IsPurchasedBoostItem => _game.ProductModel.IsPurchased(_game.Masters.DungeonSettingMaster.BoostProductMaster);

        /// <summary>
        /// Removes the ad banner when its product was bought; without a confirmed purchase the
        /// banner stays.
        /// </summary>
        public void UnlockHideAdBanner()
        {
            HideAdBanner.Set(IsHideAdBannerPurchased);
        }

        public void DebugLockHideAdBanner()
        {
            HideAdBanner.Set(false);
        }

        public void SetBoost(bool isBoosting)
        {
            Data.IsBoosting = isBoosting;
            _game.Save();
            IsBoosting.Set(isBoosting);
        }

        public void DebugNotPurchasedBoostItem()
        {
            Data.PurchasedProductIds.RemoveAll(x => _game.Masters.DungeonSettingMaster.BoostProductMaster != null && x == _game.Masters.DungeonSettingMaster.BoostProductMaster.Id);
            _game.Save();
        }

        /// <summary>
        /// The trophy is given once every normal dungeon is cleared.
        /// </summary>
        public bool CanAcquireTrophy()
        {
            var dungeons = _game.Masters.Dungeons.Where(x => x.IsNormal).ToArray();
            return !Data.IsAcquiredTrophy && dungeons.Any() && dungeons.All(x => _game.DungeonModel.GetAchievedCount(x.Id) > 0);
        }

        public void SetAcquireTrophy()
        {
            Data.IsAcquiredTrophy = true;
            _game.Save();
            IsAcquiredTrophy.Set(true);
        }

        public void DebugResetIsAcquiredTrophy()
        {
            Data.IsAcquiredTrophy = false;
            _game.Save();
            IsAcquiredTrophy.Set(false);
        }

        public bool IsShowReviewRequest(DungeonMaster dungeonMaster)
        {
            return !Data.IsReviewed && dungeonMaster != null
                && (Setting.ReviewRequestDungeonMasterIds ?? new int[0]).Contains(dungeonMaster.Id);
        }

        public void SetReviewed()
        {
            Data.IsReviewed = true;
            _game.Save();
        }

        /// <summary>
        /// The one-time gifts not yet opened.
        /// </summary>
        public IEnumerable<GiftMaster> OneTimeGifts => Setting.OneTimeGiftMasters
            .Where(x => !Data.OpenedOneTimeGiftIds.Contains(x.Id)).ToArray();

        public void OpenOneTimeGift(int giftMasterId)
        {
            var gift = Setting.OneTimeGiftMasters.FirstOrDefault(x => x.Id == giftMasterId);
            if (gift == null || Data.OpenedOneTimeGiftIds.Contains(giftMasterId))
            {
                return;
            }
            Data.OpenedOneTimeGiftIds.Add(giftMasterId);
            _game.ItemModel.Receive(gift);
        }

        /// <summary>
        /// The daily gift, when today's has not been opened.
        /// </summary>
        public bool TryGetDailyGift(out GiftMaster giftMaster, out DateTimeOffset dateTime)
        {
            dateTime = DateTimeOffset.Now;
            giftMaster = Setting.DailyGiftMaster;
            return giftMaster != null && (Data.LastDailyGiftDate == null || Data.LastDailyGiftDate.Value.Date != dateTime.Date);
        }

        public void OpenDailyGift(DateTimeOffset dateTime)
        {
            var gift = Setting.DailyGiftMaster;
            if (gift == null)
            {
                return;
            }
            Data.LastDailyGiftDate = dateTime;
            _game.ItemModel.Receive(gift);
        }

        public void DebugUnopenedAllGifts()
        {
            Data.OpenedOneTimeGiftIds.Clear();
            Data.LastDailyGiftDate = null;
            _game.Save();
        }

        /// <summary>
        /// The next drama of the fairy's bread gift, in turn; null when there is none.
        /// </summary>
        public int? NextGiftFromFairyDramaId()
        {
            return InTurn(Setting.FairyBreadGiftDramaIds, Data.FairyDramaCount++);
        }

        /// <summary>
        /// The next hint drama, in turn; null when there is none.
        /// </summary>
        public int? NextHintDramaId()
        {
            return InTurn(Setting.HintDramaIds, Data.HintDramaCount++);
        }

        /// <summary>
        /// The id at the count kept in the save (already counted on), going round the list.
        /// </summary>
        int? InTurn(int[] ids, int count)
        {
            _game.Save();
            return ids == null || ids.Length == 0 ? (int?)null : ids[count % ids.Length];
        }

        public IEnumerable<OptionMenu> GetOptionMenuItems()
        {
            return _game.Masters.OptionMenuSettingMaster.Items ?? Enumerable.Empty<OptionMenu>();
        }

        internal void Refresh()
        {
            HideAdBanner.Set(IsHideAdBannerPurchased);
            IsAcquiredTrophy.Set(Data.IsAcquiredTrophy);
            IsBoosting.Set(Data.IsBoosting);
        }
    }
}
