/*
 * View model for the gold shop list. It builds ContentModels from the shop's selling items at
 * construction and rebuilds them whenever the shop reports changed items while attached. Each
 * rebuild raises a ContentModels change, which ShopDialog uses to refresh its list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BrateVo.DotRike.Game.Children;
using UnityEngine;
using WelneLio.ComponentModel;
using WelneLio.Inventories;

namespace BrateVo.DotRike.Pages.Home
{
    public class ShopDialogModel : ShopDialogModelBase
    {
        public ShopDialogModel(ShopModel shopModel, int characterMasterId) : base(shopModel, characterMasterId)
        {
            ContentModels = CreateGoldShopContentModels(shopModel.SellingItems).ToArray();
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();

            Disposables.Add(ShopModel.SellingItemChanged.Subscribe(items =>
            {
                ContentModels = CreateGoldShopContentModels(items).ToArray();
            }));
        }

        protected override void OnLastDetaching()
        {
            base.OnLastDetaching();
            // After base cleanup, detaching the last view asks the shop model to update its
            // lineup.
            ShopModel.UpdateLineup();
        }


        /// <summary>
        /// The backing field lives in a struct and is passed by ref to SetProperty. The change
        /// event reuses one cached PropertyChangedEventArgs instance instead of creating a new one
        /// each time.
        /// </summary>
        private NotifyRecord _value;
        public ShopContentModel[] ContentModels
        {
            get => _value.ContentModels;
            set => SetProperty(ref _value.ContentModels, value, ContentModelsProperty);
        }
        private static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs(nameof(ContentModels));

        private struct NotifyRecord
        {
            public ShopContentModel[] ContentModels;
        }
    }
}
