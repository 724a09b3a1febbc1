/*
 * Shows the medal shop dialog: the player's medal count, a list of medal shop entries and a button
 * that closes the dialog toward the medal navigation target. MedalShopDialogModel reads the medal
 * count and the selling items from ShopModel when it is constructed. On first attach it subscribes
 * to their updates and replaces Medal or the whole ContentModels array, each of which raises a
 * property change. The dialog redraws the matching widget from those changes, and after the last
 * detach the model calls ShopModel.UpdateLineup.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GeneratedCommon;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.Inventories;
using WelneLio.UI.Controls;
using TaskNavigation;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(MedalShopDialogModel))]
    public class MedalShopDialog : ShopDialogBase, IDataContextType
    {
        [SerializeField] private Text _medalLabelText;
        [SerializeField] private Text _medalValueText;
        [SerializeField] private CommonButton _medalButton;

        Type IDataContextType.DataContextType => typeof(MedalShopDialogModel);
        public new MedalShopDialogModel ViewModel => (MedalShopDialogModel)DataContext;

        /// <summary>
        /// Passes the model to SetContentListView from ShopDialogBase. This runs for each new data
        /// context and once at start.
        /// </summary>
        private void SetBindingThis(MedalShopDialogModel value)
        {
            SetContentListView(value);
        }

        /// <summary>
        /// A null view model reaches here as 0.
        /// </summary>
        private void SetMedal(int value)
        {
            _medalValueText.text = value.ToSeparateString();
        }

        /// <summary>
        /// A null or empty array shows the ListIsEmpty text, and any entry clears it. The array
        /// itself, null included, becomes the list view's data context.
        /// </summary>
        private void SetContentModels(MedalShopContentModel[] value)
        {
            _contentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.ShopDialog.ListIsEmpty;
            _contentListView.DataContext = value;
        }

        private void OnStart()
        {
            // A null view model returns early, and the previous medal count and list stay on
            // screen.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
                SetMedal(ViewModel?.Medal ?? 0);
                SetContentModels(ViewModel?.ContentModels);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var propertyName = value.EventArgs.PropertyName;
                switch (propertyName)
                {
                    case nameof(ViewModel.Medal):
                    {
                        SetMedal(ViewModel?.Medal ?? 0);
                        break;
                    }

                    case nameof(ViewModel.ContentModels):
                    {
                        SetContentModels(ViewModel?.ContentModels);
                        break;
                    }
                }
            });

            // Draws the view model that is already in place when Start runs, without waiting for a
            // change event.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetMedal(ViewModel?.Medal ?? 0);
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        /// <summary>
        /// The order here is base setup, then bindings, then the open sound, then the fixed labels
        /// and gamepad keys.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);

            _titleText.text = TermDefinition.ChargeShopDialog.Title;
            _medalLabelText.text = TermDefinition.ShopPurchaseDialog.PossessionMedal;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _medalButton.Label = TermDefinition.MedalDetailDialog.Title;
            var gamePadController = this.GetDataBagValue<GamePadController>();
            // B closes with no result and Y closes with ShopNavigationType.Medal. Each
            // registration also names the on-screen button it belongs to and is added to
            // Disposables.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () =>
            {
                Close();
            }, true);
            gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, _medalButton, Disposables, () =>
            {
                Close(HomeViewBase.ShopNavigationType.Medal);
            }, true);
        }
    }

    public class MedalShopDialogModel : ShopDialogModelBase
    {
        /// <summary>
        /// Holds the backing fields. Because _value is a field, ref _value.Medal points into the
        /// stored struct itself, so SetProperty writes the new value in place.
        /// </summary>
        private struct NotifyRecord
        {
            public int Medal;
            public MedalShopContentModel[] ContentModels;
        }

        private NotifyRecord _value;

        /// <summary>
        /// These event args are built once and reused for every change notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs MedalProperty = new PropertyChangedEventArgs(nameof(Medal));
        private static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs(nameof(ContentModels));

        /// <summary>
        /// The new modifier hides a base member of the same name, so code that holds the base type
        /// reads the base member and not this one.
        /// </summary>
        public new int Medal
        {
            get => _value.Medal;

            set => SetProperty(ref _value.Medal, value, MedalProperty);
        }

        public new MedalShopContentModel[] ContentModels
        {
            get => _value.ContentModels;

            set => SetProperty(ref _value.ContentModels, value, ContentModelsProperty);
        }

        /// <summary>
        /// Starts from the current medal count and selling items, so the first draw has data before
        /// any subscription exists.
        /// </summary>
        public MedalShopDialogModel(ShopModel shopModel, int characterMasterId) : base(shopModel, characterMasterId)
        {
            Medal = shopModel.Medal.Item;
            ContentModels = CreateMedalShopContentModels(shopModel.SellingItems).ToArray();
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();
            // Each selling-item change rebuilds the full array, so the view receives a
            // ContentModels change and rebinds the whole list.
            Disposables.Add(ShopModel.SellingItemChanged.Subscribe(items =>
            {
                ContentModels = CreateMedalShopContentModels(items).ToArray();
            }));
            Disposables.Add(ShopModel.Medal.ItemUpdated().Subscribe(x =>
            {
                Medal = x;
            }));
        }

        /// <summary>
        /// Calls ShopModel.UpdateLineup once the base detach has finished.
        /// </summary>
        protected override void OnLastDetaching()
        {
            base.OnLastDetaching();
            ShopModel.UpdateLineup();
        }
    }
}
