/*
 * Draws one entry of the gold shop list: the price with a G suffix, a limited badge, the reward
 * thumbnail, its name and a new-icon. OnStart redraws every field when the data context changes
 * and redraws only the named field on a property-change event. It also draws the current view
 * model once at start. The shared widgets and their setters belong to ShopContentBase.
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
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ShopContentModel))]
    public class ShopContent : ShopContentBase, IDataContextType
    {
        [SerializeField] private Text _limitedText;
        [SerializeField] private Text _priceText;

        Type IDataContextType.DataContextType => typeof(ShopContentModel);
        public new ShopContentModel ViewModel => (ShopContentModel)DataContext;

        /// <summary>
        /// Shows the separated number followed by G. Entries that are not gold-priced reach here as
        /// 0 and show 0G.
        /// </summary>
        private void SetSellingPrice(int value)
        {
            _priceText.text = $"{value.ToSeparateString()}G";
        }

        /// <summary>
        /// Shows or hides the whole limited label object. Its text is set once in StartInternal.
        /// </summary>
        private void SetIsLimited(bool value)
        {
            _limitedText.gameObject.SetActive(value);
        }

        private new void SetIsNew(bool value)
        {
            base.SetIsNew(value);
        }

        /// <summary>
        /// A null thumbnail returns early and keeps the image already shown.
        /// </summary>
        private void SetThumbnail(ItemMaster value)
        {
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
            // A null view model returns early, and the last drawn values stay on screen.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetSellingPrice(ViewModel?.SellingPrice ?? 0);
                SetIsLimited(ViewModel != null && ViewModel.IsLimited);
                SetIsNew(ViewModel != null && ViewModel.IsNew);
                SetThumbnail(ViewModel?.Thumbnail);
                SetDisplayName(ViewModel?.DisplayName);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                // nameof is resolved at compile time, so matching never reads ViewModel, which may
                // be null.
                var propertyName = value.EventArgs.PropertyName;
                switch (propertyName)
                {
                    case nameof(ViewModel.SellingPrice):
                        SetSellingPrice(ViewModel?.SellingPrice ?? 0);
                        break;

                    case nameof(ViewModel.IsLimited):
                        SetIsLimited(ViewModel != null && ViewModel.IsLimited);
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

            // Draws the view model that is already in place when Start runs.
            if (ViewModel != null)
            {
                SetSellingPrice(ViewModel?.SellingPrice ?? 0);
                SetIsLimited(ViewModel != null && ViewModel.IsLimited);
                SetIsNew(ViewModel != null && ViewModel.IsNew);
                SetThumbnail(ViewModel?.Thumbnail);
                SetDisplayName(ViewModel?.DisplayName);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            // The limited text is set after OnStart and stays the same for the life of the entry.
            _limitedText.text = TermDefinition.ShopContent.Limited;
        }
    }
}
