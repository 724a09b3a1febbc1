/*
 * A dialog that resolves to true when the boost is confirmed, bought or earned through a movie,
 * and to false when it is closed. Binding runs once the view model is set. B always closes with
 * false. If the boost item was already bought, only an OK button is shown and A closes with true.
 * Otherwise X opens a purchase dialog and Y plays a rewarded movie ad, and each closes with true
 * only when it reports success. Opening the dialog plays a sound and sets the labels, and
 * StartAsync runs a help sequence.
 */
using System;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using UO = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Dungeon
{
    [DataContextType(typeof(ExpBoostDialogModel))]
    public class ExpBoostDialog: ResultDialogBase<bool>, IDataContextType, IDialogUser, IComposite, IAudioConsumer
    {
        [SerializeField]
        private Text _descriptionText;
        [SerializeField]
        private GameObject _buyGroup;
        [SerializeField]
        private CommonButton _buyButton;
        [SerializeField]
        private CommonButton _freeButton;
        [SerializeField]
        private CommonButton _okButton;
        [SerializeField]
        private CommonButton _closeButton;

        Type IDataContextType.DataContextType { get { return typeof(ExpBoostDialogModel); } }

        public ExpBoostDialogModel ViewModel { get { return (ExpBoostDialogModel)DataContext; } }

        private void SetBindingThis(ExpBoostDialogModel value)
        {
            var gamePadController = this.GetDataBagValue<GamePadController>();
            gamePadController.ClickButtonDown(
                GamePadController.ButtonType.B, _closeButton, DataContextDisposables,
                () => Close(false),
                true);

            // With the item already bought, the buy group is hidden and X and Y are not bound.
            if (value.IsPurchasedBoostItem)
            {
                _okButton.gameObject.SetActive(true);
                _buyGroup.SetActive(false);
                gamePadController.ClickButtonDown(
                    GamePadController.ButtonType.A, _okButton, DataContextDisposables,
                    () => Close(true),
                    true);
            }
            else
            {
                gamePadController.ClickButtonDown(
                    GamePadController.ButtonType.X, _buyButton, DataContextDisposables,
                    () => {
                        var purchaseDialog = this.GetDataBagValue<DialogModelFactory>()
                            .CreatePurchase(value.ProductMaster, TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat, TermDefinition.ConfirmWatchMovieRewardDialog.ResultTextFormat);
                        // A false result leaves this dialog open.
                        this.GetDialogGroup().ShowAsync<bool>(purchaseDialog)
                            .OnSuccess(r => {
                                if (r)
                                {
                                    Close(true);
                                }
                            });
                    },
                    true);
                gamePadController.ClickButtonDown(
                    GamePadController.ButtonType.Y, _freeButton, DataContextDisposables,
                    () => this.GetDataBagValue<AdManager>().ShowMovieRewardAsync(AdManager.AdType.ExpBoost, TermDefinition.ExpBoostDialog.SoldOut, NavigationToken)
                        .OnSuccess(r => {
                            if (r)
                            {
                                Close(true);
                            }
                        })
                        .FireAndForget(),
                    true);
            }
        }

        private void OnStart()
        {
            // Rebinding whenever the data context changes lets a model set after Start still wire
            // up the buttons. A null context is ignored.
            DataContextChanged.Subscribe(dc => {
                if (ViewModel == null)
                {
                    return;
                }
                SetBindingThis(ViewModel);
            });
            // No property change triggers rebinding; the ProductMaster case does nothing.
            SourcePropertyChangedEvent.Subscribe(value => {
                switch (value.EventArgs.PropertyName)
                {
                    case Id<ExpBoostDialogModel>._.ProductMaster:
                        break;
                }
            });
            // Binds immediately when a model already exists at start.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            // Bindings are set up before the labels are assigned, and the labels do not depend on
            // the model.
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _descriptionText.text = TermDefinition.ExpBoostDialog.Description;
            _buyButton.Label = TermDefinition.Common.BuyInAppPurchases;
            _freeButton.Label = TermDefinition.ExpBoostDialog.Free;
            _closeButton.Label = TermDefinition.Common.Close;
            _okButton.Label = TermDefinition.ExpBoostDialog.OkButton;
            // Only the close button's sound is changed here.
            _closeButton.Sound = SoundEffects.SystemCancel;
        }
        protected override System.Threading.Tasks.Task StartAsync(System.Threading.CancellationToken ct)
        {
            return this.GetDataBagValue<HelpManager>().PlayHelpAsync(2009);
        }
    }
}
