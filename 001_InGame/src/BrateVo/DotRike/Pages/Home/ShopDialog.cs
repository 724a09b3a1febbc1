/*
 * Drives the shop list dialog: once started it labels its controls, maps gamepad buttons to
 * closing with a navigation result, and keeps the item list in step with its ShopDialogModel.
 * Binding starts in StartInternal and runs through OnStart. OnStart subscribes to data-context and
 * property changes and also binds at once if a model is already set, so a model set before or
 * after start is shown either way. The base class turns item clicks into purchases through
 * SetContentListView.
 */
using System;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ShopDialogModel))]
    public class ShopDialog : ShopDialogBase, IDataContextType
    {
        [SerializeField]
        private CommonButton _openMedalShopButton;

        [SerializeField]
        private CommonButton _myBagButton;

        Type IDataContextType.DataContextType => typeof(ShopDialogModel);

        public ShopDialogModel ViewModel => (ShopDialogModel)DataContext;

        /// <summary>
        /// Runs on each bind: it wires the base-class list-click and gamepad-scroll handlers for
        /// this model and starts the help playback without waiting for it.
        /// </summary>
        private void SetBindingThis(ShopDialogModel value)
        {
            SetContentListView(value);

            // ショップ画面ヘルプ
            this.GetDataBagValue<HelpManager>().PlayHelpAsync(2005, null).FireAndForget();
        }

        private void SetContentModels(ShopContentModel[] value)
        {
            // A null or empty array shows the ListIsEmpty term, and any item clears the label. The
            // array is passed to the list view either way, even when it is null.
            _contentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.ShopDialog.ListIsEmpty;
            _contentListView.DataContext = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                    return;

                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var propertyName = value.EventArgs.PropertyName;
                // Only a ContentModels change updates the list; the model raises it each time it
                // rebuilds its selling items.
                if (propertyName == nameof(ShopDialogModel.ContentModels))
                    SetContentModels(ViewModel?.ContentModels);
            });

            // Binds a model that is already present when OnStart runs, rather than waiting for a
            // change event.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.ShopDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _myBagButton.Label = TermDefinition.ShopDialog.Sell;
            _openMedalShopButton.Label = TermDefinition.ChargeShopDialog.Title;

            var gamePadController = this.GetDataBagValue<GamePadController>();

            // B closes without a navigation value, Y closes with MyBag and X closes with
            // MedalShop. All three handlers are registered in Disposables.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(), true);

            gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, _myBagButton, Disposables,
                                              () => Close(HomeViewBase.ShopNavigationType.MyBag), true);

            gamePadController.ClickButtonDown(GamePadController.ButtonType.X, _openMedalShopButton, Disposables,
                                              () => Close(HomeViewBase.ShopNavigationType.MedalShop), true);
        }
    }
}
