/*
 * Builds the fields that every shop entry shows from its ShopMaster, using only the first reward
 * item.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using WelneLio;
using WelneLio.ComponentModel;
using UniRx;
using UnityEngine;
using System.Linq;

namespace BrateVo.DotRike.Pages.Home
{
    public class ShopContentModelBase : BindableBase
    {
        /// <summary>
        /// These values are set once in the constructor and raise no change notification.
        /// </summary>
        public ShopMaster Master { get; private set; }
        public bool IsNew { get; private set; }
        public ItemMaster Thumbnail { get; private set; }
        public string DisplayName { get; private set; }

        public ShopContentModelBase(ShopModel shopModel, ShopMaster master)
        {
            Master = master;
            // With no reward item, Thumbnail and DisplayName stay null, and IsNew stays false even
            // when master.IsNew is true.
            var rewardItem = master.GetRewardItems().FirstOrDefault();
            if (rewardItem != null)
            {
                Thumbnail = rewardItem.ItemMaster;
                DisplayName = rewardItem.GetDisplayNameWithColor();

                // 新規表示切り替え
                IsNew = master.IsNew;
            }
        }
    }
}
