/*
 * Expedition masters: an expedition's ticket cost and minutes, its weighted reward items, an
 * optional one-time reward table and its unlock rule, plus the shop entry for tickets. Reward rows
 * are weighted through IProbability, and ItemLotteryItemComparer sorts them once their ItemMaster
 * has been joined.
 */
using System.Collections.Generic;
using WelneLio.Randoms;

namespace BrateVo.DotRike
{
    public class ExpeditionMaster
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public int ImageId { get; private set; }

        public int Minutes { get; private set; }

        public int RequiredTicketCount { get; private set; }

        public IEnumerable<ItemLotteryItem> Rewards { get; private set; }

        /// <summary>
        /// Rewards given by the first finish only; null when there are none.
        /// </summary>
        public ItemLotteryTable JustOnceItemLotteryTable { get; private set; }

        /// <summary>
        /// Null: open from the start.
        /// </summary>
        public UnlockCondition UnlockCondition { get; private set; }

        public string UnlockMessage { get; private set; }
    }

    public class ItemLotteryTable
    {
        public IEnumerable<ItemLotteryItem> Rewards { get; private set; }
    }

    /// <summary>
    /// An item of a lottery with its weight.
    /// </summary>
    public class ItemLotteryItem : IProbability
    {
        public int ItemMasterId { get; private set; }

        /// <summary>
        /// Joined from ItemMasterId by assembly code; the comparer reads it, so it must be set
        /// before sorting.
        /// </summary>
        public ItemMaster ItemMaster { get; internal set; }

        public int Value { get; private set; }

        public int Probability { get; private set; }
    }

    /// <summary>
    /// Likelier items first, then by item order.
    /// </summary>
    public class ItemLotteryItemComparer : IComparer<ItemLotteryItem>
    {
        public int Compare(ItemLotteryItem x, ItemLotteryItem y)
        {
            // The operands are swapped to sort descending: with x at 10 and y at 30,
            // 30.CompareTo(10) is positive, so x goes after y.
            var probability = y.Probability.CompareTo(x.Probability);
            if (probability != 0)
            {
                return probability;
            }
            var order = x.ItemMaster.Order.CompareTo(y.ItemMaster.Order);
            // The id breaks ties when probability and Order are equal, so equal rows still sort in
            // a fixed order.
            return order != 0 ? order : x.ItemMasterId.CompareTo(y.ItemMasterId);
        }
    }

    public class ExpeditionTicketMaster
    {
        public int ProductMasterId { get; private set; }

        /// <summary>
        /// Joined from ProductMasterId by assembly code, like ItemLotteryItem.ItemMaster.
        /// </summary>
        public ProductMaster ProductMaster { get; internal set; }

        public string SalesCopy { get; private set; }
    }
}
