/*
 * Draws one entry of a medal shop list: the store's localized price, a medal price when the
 * product is priced in medals, the reward thumbnail, its name and a new-icon. StartInternal runs
 * the base setup and then OnStart, which wires two subscriptions and draws the current view model
 * once. A data-context swap redraws every field, while a property-change event redraws only the
 * field it names. The image and text widgets and their shared setters belong to ShopContentBase.
 */
using System;
using System.ComponentModel;
using GeneratedCommon;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
using TaskNavigation;
using TaskNavigation.Navigatables;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(MedalShopContentModel))]
    public class MedalShopContent : ShopContentBase, IDataContextType
    {
        /// <summary>
        /// Left unchanged when the product's price is not a medal price, so it keeps whatever text
        /// it had before.
        /// </summary>
        [SerializeField] private Text _medalPriceText;
        [SerializeField] private Text _chargePriceText;

        Type IDataContextType.DataContextType => typeof(MedalShopContentModel);
        public MedalShopContentModel ViewModel => (MedalShopContentModel)DataContext;

        /// <summary>
        /// The charge price comes from the IAPManager in the data bag, looked up by the product Id.
        /// The medal line is written only when Price is non-null and its Discriminator is Medal,
        /// which is what lets the cast to PriceMedal succeed.
        /// </summary>
        private void SetProductMaster(ProductMaster value)
        {
            var iapManager = this.GetDataBagValue<IAPManager>();
            _chargePriceText.text = iapManager.GetLocalizedPriceString(value.Id);

            if (value.Price != null && value.Price.Discriminator == PriceType.Medal)
            {
                _medalPriceText.text = string.Format(TermDefinition.ChargeShopDialog.MedalCountFormat, ((PriceMedal)value.Price).Value.ToSeparateString());
            }
        }

        /// <summary>
        /// Forwards to ShopContentBase.SetIsNew, which shows or hides the new-icon object.
        /// </summary>
        private new void SetIsNew(bool value)
        {
            base.SetIsNew(value);
        }

        private void SetThumbnail(ItemMaster value)
        {
            // Thumbnail may be null when the shop entry has no reward item, so nothing is drawn then.
            if (value == null)
            {
                return;
            }

            SetThumbnail(value.Type, value.ImageId);
        }

        private new void SetDisplayName(string value)
        {
            base.SetDisplayName(value);
        }

        private void OnStart()
        {
            // On a data-context change with a non-null view model, all four fields are redrawn. A
            // null view model returns early and leaves the last drawn values on screen.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetProductMaster(ViewModel?.ProductMaster);
                SetIsNew(ViewModel != null && ViewModel.IsNew);
                SetThumbnail(ViewModel?.Thumbnail);
                SetDisplayName(ViewModel?.DisplayName);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                // nameof gives the property name at compile time, so these cases only compare
                // strings and never read ViewModel, which may be null here.
                var propertyName = value.EventArgs.PropertyName;
                switch (propertyName)
                {
                    case nameof(ViewModel.ProductMaster):
                        SetProductMaster(ViewModel?.ProductMaster);
                        break;

                    // Master changes are matched here and draw nothing.
                    case nameof(ViewModel.Master):
                        break;

                    case nameof(ViewModel.IsNew):
                        SetIsNew(ViewModel != null && ViewModel.IsNew);
                        break;

                    case nameof(ViewModel.Thumbnail):
                        SetThumbnail(ViewModel?.Thumbnail);
                        break;

                    case nameof(ViewModel.DisplayName):
                        SetDisplayName(ViewModel?.DisplayName);
                        break;
                }
            });

            // Draws the view model that is already in place when Start runs, instead of waiting
            // for a change event.
            if (ViewModel != null)
            {
                SetProductMaster(ViewModel?.ProductMaster);
                SetIsNew(ViewModel != null && ViewModel.IsNew);
                SetThumbnail(ViewModel?.Thumbnail);
                SetDisplayName(ViewModel?.DisplayName);
            }
        }

        /// <summary>
        /// base.StartInternal runs before OnStart attaches the bindings.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }
    }
}
