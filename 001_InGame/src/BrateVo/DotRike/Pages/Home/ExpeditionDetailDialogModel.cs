/*
 * Exposes one expedition's master data to its detail dialog and builds the reward list from it,
 * marking one-off rewards that are already owned as headgear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    public class ExpeditionDetailDialogModel : DisposeOnDetachingBindableBase
    {
        public string Name => _master.Name;
        public string Description => _master.Description;
        /// <summary>
        /// Minutes become a TimeSpan, so a value of 90 reads as 1 hour 30 minutes.
        /// </summary>
        public TimeSpan NecessaryTime => new TimeSpan(0, _master.Minutes, 0);
        public int RequiredTicketCount => _master.RequiredTicketCount;

        public ExpeditionDetailDialogModel(MasterRepository masters, ItemModel itemModel, int expeditionMasterId)
        {
            _master = masters.GetExpedition(expeditionMasterId);
            _itemModel = itemModel;
        }

        /// <summary>
        /// Runs lazily as an iterator. One-off lottery rewards come first, each flagged by whether
        /// any character's headgear item has its ItemMasterId. The regular rewards follow in
        /// ItemLotteryItemComparer order with a null flag.
        /// </summary>
        public IEnumerable<RewardItemContentModel> GetExpeditionRewards()
        {
            var headgearItems = _itemModel.GetHeadgearItemsForAllCharacters();
            if (_master.JustOnceItemLotteryTable != null)
                foreach (var item in _master.JustOnceItemLotteryTable.Rewards)
                {
                    yield return new RewardItemContentModel(item, headgearItems.Any(x => x.Id == item.ItemMasterId));
                }
            foreach (var reward in _master.Rewards.OrderBy(x => x, new ItemLotteryItemComparer()))
            {
                yield return new RewardItemContentModel(reward, null);
            }
        }

        private ExpeditionMaster _master;
        private ItemModel _itemModel;
    }
}
