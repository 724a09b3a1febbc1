/*
 * Presents home-screen state to bound views: most queries and actions are forwarded to the
 * HomeGroupModel's sub-models, while gold, expedition remaining time and several new-item and
 * status flags are mirrored into properties that raise change notifications. The mirrored values
 * share one private struct and are written through SetProperty with cached event args.
 * OnFirstAttaching reads their starting values, subscribes to the sources' change streams and
 * registers a one-second update loop. Until the model is first attached, these properties read as
 * the struct defaults: 0, null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;
using System.ComponentModel;
using WelneLio;
using WelneLio.Inventories;
using System.Reactive.Linq;
using BrateVo.DotRike.Game;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Home
{
    public class HomePageModel : DisposeOnDetachingBindableBase
    {
        HomeGroupModel GroupModel { get; set; }

        public DungeonModel DungeonModel => GroupModel.DungeonModel;
        public ItemModel ItemModel => GroupModel.ItemModel;
        public HomeModel HomeModel => GroupModel.HomeModel;
        public OptionModel OptionModel => GroupModel.OptionModel;
        public GalleryModel GalleryModel => GroupModel.GalleryModel;
        public ReadDramaModel ReadDramaModel => GroupModel.ReadDramaModel;

        /// <summary>
        /// May be null; UpdateLoop guards it with ?. and then shows no remaining time.
        /// </summary>
        public CurrentExpedition CurrentExpedition => GroupModel.ExpeditionModel.CurrentExpedition.Item;
        
        public int ExpeditionTicket => GroupModel.ExpeditionModel.ExpeditionTicket;

        public CharacterMaster LatestSelectedCharacterMaster => GroupModel.LatestSelectedCharacterMaster;
       
        public void SetLatestSelectedCharacter(int characterId)
        {
            GroupModel.SetLatestSelectedCharacter(characterId);
        }

        public int LatestEquippedHeadgearId
        {
            get
            {
                // Uses the latest selected character's id, and reports 0 when that character has
                // no headgear returned.
                var result = ItemModel.GetEquippedHeadgear(LatestSelectedCharacterMaster.Id);

                return result == null ? 0 : result.Id;
            }
        }

        public AdventureResult LatestAdventureResult => GroupModel.LatestAdventureResult;
        public int StorehouseCapacity => GroupModel.ItemModel.StorehouseCapacity;

        public IEnumerable<GiftMaster> OneTimeGifts => GroupModel.HomeModel.OneTimeGifts;

        public bool TryGetDailyGift(out GiftMaster giftMaster, out DateTimeOffset dateTime)
        {
            return GroupModel.HomeModel.TryGetDailyGift(out giftMaster, out dateTime);
        }

        public bool ExistsTamedEnemy => GroupModel.GalleryModel.GetAllTamedEnemies().Any();

        /// <summary>
        /// Created once and reused for every Gold notification instead of being allocated per
        /// change.
        /// </summary>
        static readonly PropertyChangedEventArgs GoldProperty = new PropertyChangedEventArgs(nameof(Gold));
        /// <summary>
        /// Backing storage for all the notifying properties; each setter passes a ref to one of
        /// these fields to SetProperty.
        /// </summary>
        struct NotifyRecord
        {
            public int Gold;
            public TimeSpan? RemainingTime;
            public bool IsNewSellingItem;
            public bool IsNewDungeonItem;
            public bool CanAcquisitionBread;
            public bool IsBoosting;
        }
        NotifyRecord _value;

        public int Gold
        {
            get { return _value.Gold; }
            set { SetProperty(ref _value.Gold, value, GoldProperty); }
        }

        public HomePageModel(HomeGroupModel groupModel)
        {
            GroupModel = groupModel;
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();

            // Subscribing before reading the current value means an update that lands in between
            // is still caught by the subscription.
            Disposables.Add(GroupModel.ItemModel.Gold
                                      .ItemUpdated()
                                      .Subscribe(x => Gold = x));

            Gold = GroupModel.ItemModel.Gold.Item;

            // UpdateLoop refreshes RemainingTime once a second for as long as the interval update
            // runs.
            AddIntervalUpdate(UpdateLoop, TimeSpan.FromSeconds(1));          
            
            // Each flag is computed once here and recomputed in full on every change event, with
            // the event payload ignored; a single item with IsNew is enough to make the flag true.
            IsNewSellingItem = GroupModel.ShopModel.SellingItems.Any(x => x.IsNew);
            Disposables.Add(GroupModel.ShopModel.SellingItemChanged.Subscribe(_ => IsNewSellingItem = GroupModel.ShopModel.SellingItems.Any(x => x.IsNew)));
            IsNewDungeonItem = GroupModel.DungeonModel.DungeonItems.Any(x => x.IsNew);
            Disposables.Add(GroupModel.DungeonModel.UnlockedChanged.Subscribe(_ => IsNewDungeonItem = GroupModel.DungeonModel.DungeonItems.Any(x => x.IsNew)));

            CanAcquisitionBread = ItemModel.CanAcquisitionBread;
            Disposables.Add(ItemModel.CanAcquisitionBreadChanged.Subscribe(_ => CanAcquisitionBread = ItemModel.CanAcquisitionBread));

            // A null boosting state counts as not boosting, both at first and on each later
            // update.
            IsBoosting = HomeModel.IsBoosting.Item ?? false;
            Disposables.Add(HomeModel.IsBoosting.ItemUpdated().Subscribe(_ => IsBoosting = HomeModel.IsBoosting.Item ?? false));
        }

        static readonly PropertyChangedEventArgs RemainingTimeProperty =
            new PropertyChangedEventArgs(nameof(RemainingTime));

        public TimeSpan? RemainingTime
        {
            get { return _value.RemainingTime; }
            set { SetProperty(ref _value.RemainingTime, value, RemainingTimeProperty); }
        }
        
        void UpdateLoop()
        {
            // Becomes null when no expedition exists, which clears any remaining time shown.
            RemainingTime = CurrentExpedition?.RemainingTime;
        }

        /// <summary>
        /// Always sends the latest selected character, typed as ExpeditionCharacterType.Exception.
        /// </summary>
        public CurrentExpedition StartExpedition(int expeditionid)
            => GroupModel.ExpeditionModel.StartExpedition(
                expeditionid,
                new ExpeditionCharacter(LatestSelectedCharacterMaster.Id, ExpeditionCharacterType.Exception));

        public ExpeditionResult FinishExpedition(DateTimeOffset? isInstantlyDate)
            => GroupModel.ExpeditionModel.FinishExpedition(isInstantlyDate);

        public bool TryGetExpeditionCompleteInstantlyDate(out DateTimeOffset serverTime)
            => GroupModel.ExpeditionModel.TryGetExpeditionCompleteInstantlyDate(out serverTime);

        public bool? ConfirmTime() => GroupModel.ExpeditionModel.ConfirmTime();

        /// <summary>
        /// Counts every stored item on each call, so with capacity 20, a count of 20 or more
        /// returns true.
        /// </summary>
        public bool StorehouseIsFull() => ((IInventory<Item>)GroupModel.ItemModel.StorehouseItems).Items.Count() >= StorehouseCapacity;

        /// <summary>
        /// Checks the baggage of the latest selected character only.
        /// </summary>
        public bool IsBaggageFull => ItemModel.IsBaggageFull(LatestSelectedCharacterMaster.Id);

        public ItemMaster BreadItem => GroupModel.DungeonSettingMaster.BreadItemMaster;

        /// <summary>
        /// Adds bread for the latest selected character only.
        /// </summary>
        public void AddBread() => ItemModel.AddBread(LatestSelectedCharacterMaster.Id);

        static readonly PropertyChangedEventArgs IsNewSellingItemProperty =
            new PropertyChangedEventArgs(nameof(IsNewSellingItem));

        public bool IsNewSellingItem
        {
            get { return _value.IsNewSellingItem; }
            set { SetProperty(ref _value.IsNewSellingItem, value, IsNewSellingItemProperty); }
        }

        static readonly PropertyChangedEventArgs IsNewDungeonItemProperty =
            new PropertyChangedEventArgs(nameof(IsNewDungeonItem));

        public bool IsNewDungeonItem
        {
            get { return _value.IsNewDungeonItem; }
            set { SetProperty(ref _value.IsNewDungeonItem, value, IsNewDungeonItemProperty); }
        }

        static readonly PropertyChangedEventArgs CanAcquisitionBreadProperty =
            new PropertyChangedEventArgs(nameof(CanAcquisitionBread));

        public bool CanAcquisitionBread
        {
            get { return _value.CanAcquisitionBread; }
            set { SetProperty(ref _value.CanAcquisitionBread, value, CanAcquisitionBreadProperty); }
        }

        static readonly PropertyChangedEventArgs IsBoostingProperty =
            new PropertyChangedEventArgs(nameof(IsBoosting));

        public bool IsBoosting
        {
            get { return _value.IsBoosting; }
            set { SetProperty(ref _value.IsBoosting, value, IsBoostingProperty); }
        }

        /// <summary>
        /// 購入推奨商品の判定を行う
        /// </summary>
        /// <returns>販売対象外の商品が設定された時は、nullを返す</returns>
        public ChargeShopProductType? GetRecommendedProductType()
        {
            // Applies the charge shop dialog's static rule to this group's ShopModel, so both
            // places judge the recommended product the same way.
            return ChargeShopDialogModel.GetRecommendedProductType(GroupModel.ShopModel);
        }
    }
}
