/*
 * Holds the data for one reward row: the item master and probability copied from a lottery entry
 * at construction, plus a nullable acquired flag where null means no check mark is shown. The
 * setters are private, so the values never change after construction.
 */
using GeneratedCommon;
using GeneratedCommon.Data;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// ViewModel
    /// </summary>
    public class RewardItemContentModel : BindableBase
    {
        /// <summary> アイテムマスター </summary>
        public ItemMaster ItemMaster { get; private set; }

        /// <summary> 抽選確率 </summary>
        public int Probability { get; private set; }

        /// <summary> 取得済みならtrue </summary>
        public bool? IsAcquired { get; private set; }

        public RewardItemContentModel(ItemLotteryItem itemLotteryItem, bool? isAcquired)
        {
            ItemMaster = itemLotteryItem.ItemMaster;
            Probability = itemLotteryItem.Probability;
            IsAcquired = isAcquired;
        }
    }
}
