/*
 * Lists the items that can be salvaged after a run and offers two ways to get them back: buying
 * the salvage product or watching a reward movie. The model turns each Item into a row model and
 * reads the salvage product from the dungeon settings master. On start and on each data context
 * change, the view binds the B, X and Y gamepad buttons to the close, buy and free buttons and
 * pushes the rows into a ListView. The dialog's bool result is true only when the purchase or the
 * movie reports success. The close button calls Close with no value.
 */
using System;
using System.Linq;
using GeneratedCommon.Data;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
    [DataContextType(typeof(DungeonItemRetrievalDialogModel))]
    public class DungeonItemRetrievalDialog : ResultDialogBase<bool>, IDialogUser, IAudioConsumer
    {
        [SerializeField]
        private Text _descriptionText;
        [SerializeField]
        private ListView _itemListView;
        [SerializeField]
        private CommonButton _buyButton;
        [SerializeField]
        private CommonButton _freeButton;
        [SerializeField]
        private CommonButton _closeButton;

        public DungeonItemRetrievalDialogModel ViewModel
        {
            get { return (DungeonItemRetrievalDialogModel) DataContext; }
        }

        /// <summary>
        /// Every button binding is registered in DataContextDisposables, which ties it to the data
        /// context current at the time of the call.
        /// </summary>
        private void SetBindingThis(DungeonItemRetrievalDialogModel value)
        {
            var gamepad = this.GetDataBagValue<GamePadController>();
            gamepad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables,
                () => Close(), true);

            gamepad.ClickButtonDown(GamePadController.ButtonType.X, _buyButton, DataContextDisposables,
                () =>
                {
                    // value.ProductMaster is read when the button is pressed, so the purchase uses
                    // whatever product the model holds at that moment.
                    var purchaseDialogModel = this.GetDataBagValue<DialogModelFactory>().CreatePurchase(value.ProductMaster,
                        TermDefinition.ConfirmWatchMovieRewardDialog.ConfirmFormat, TermDefinition.ConfirmWatchMovieRewardDialog.ResultTextFormat);
                    this.GetDialogGroup().ShowAsync<bool>(purchaseDialogModel)
                        .OnSuccess(r => {if (r) Close(true);});
                }, true);

            gamepad.ClickButtonDown(GamePadController.ButtonType.Y, _freeButton, DataContextDisposables, () =>
            {
                // The movie task is started with FireAndForget and not awaited. A true result
                // closes with true, and any other result leaves the dialog open.
                this.GetDataBagValue<AdManager>().ShowMovieRewardAsync(AdManager.AdType.DungeonSalvage,
                        TermDefinition.DungeonItemRetrievalDialog.SoldOut, NavigationToken)
                    .OnSuccess(r =>
                    {
                        if (r) Close(true);
                    })
                    .FireAndForget();
            }, true);
        }

        private void SetItems(DungeonItemRetrievalContentModel[] value)
        {
            // The whole array becomes the list view's data context, and the list builds its
            // entries from it.
            _itemListView.DataContext = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
                {
                    // A null context returns early, so the buttons and list from the earlier
                    // context are kept.
                    if (ViewModel is null) return;

                    SetBindingThis(ViewModel);
                    SetItems(ViewModel == null ? null : ViewModel.Items);
                });

            // Only an Items change re-pushes the list; every other property name leaves the view
            // as it is.
            SourcePropertyChangedEvent.Subscribe(value =>
                {
                    switch (value.EventArgs.PropertyName)
                    {
                        case "Items":
                            SetItems(ViewModel == null ? null : ViewModel.Items);
                            break;

                        case "ProductMaster":
                            // 変更されても無視
                            break;
                    }
                });
            // Covers a data context that was already assigned before Start ran.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetItems(ViewModel == null ? null : ViewModel.Items);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            // The opening sound and the fixed labels are applied after the bindings are set up.
            this.Play(SoundEffects.SystemOpenDialog);
            _descriptionText.text = TermDefinition.ConfirmWatchMovieRewardDialog.Description;
            _buyButton.Label = TermDefinition.Common.BuyInAppPurchases;
            _freeButton.Label = TermDefinition.ConfirmWatchMovieRewardDialog.Free;

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
        }
    }
    
    /// <summary>
    /// Both properties have private setters and are assigned only in the constructor.
    /// </summary>
    public class DungeonItemRetrievalDialogModel : BindableBase
    {
        public DungeonItemRetrievalContentModel[] Items { get; private set; }
        public ProductMaster ProductMaster { get; private set; }
        
        public DungeonItemRetrievalDialogModel(Item[] items, MasterRepository masters)
        {
            // Each Item becomes a row through the one-argument constructor, so Body and Head items
            // carry the worn flag; an empty array gives an empty list.
            Items = items.Select(x => new DungeonItemRetrievalContentModel(x)).ToArray();
            // The product offered by the buy button comes from the dungeon settings rather than
            // from the items.
            ProductMaster = masters.DungeonSettingMaster.SalvageProductMaster;
        }
    }
}
