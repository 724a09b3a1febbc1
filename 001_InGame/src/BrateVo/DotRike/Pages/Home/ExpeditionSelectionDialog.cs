/*
 * Runs the expedition-picking dialog: it shows the ticket count, the remaining instant-completion
 * count and one list entry per expedition, and it closes with the chosen ExpeditionMaster as its
 * result. Values come from ExpeditionSelectionDialogModel and are pushed into the UI in three
 * ways: when the data context changes, when a named property changes, and once at start if a model
 * is already set. A list click or a gamepad scroll selection runs SelectExpeditionIterator as a
 * coroutine. That coroutine opens a detail dialog for an unlocked entry, or an unlock-message or
 * purchase dialog for a locked one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GeneratedCommon;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using DialogExtensions = BrateVo.DotRike.Dialog.DialogExtensions;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ExpeditionSelectionDialogModel))]
    public class ExpeditionSelectionDialog : ResultDialogBase<ExpeditionMaster>, IDataContextType, IDialogUser, IComposite, IAudioConsumer, IDramaConsumer
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _ticketCountLabelText;
        [SerializeField] private Text _ticketCountValueText;
        [SerializeField] private Text _availableCountLabelText;
        [SerializeField] private Text _availableCountValueText;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private ListView _contentListView;
        [SerializeField] private CommonButton _closeButton;
        [SerializeField] private CommonButton _buyTicketButton;

        System.Type IDataContextType.DataContextType => typeof(ExpeditionSelectionDialogModel);

        /// <summary>
        /// A plain cast: it is null while DataContext is null, and it throws InvalidCastException
        /// if the context is some other type.
        /// </summary>
        public ExpeditionSelectionDialogModel ViewModel => (ExpeditionSelectionDialogModel) DataContext;

        private void SetBindingThis(ExpeditionSelectionDialogModel value)
        {
            // The help request is started and not awaited, so the dialog keeps setting itself up
            // while the help plays.
            this.GetDataBagValue<HelpManager>().PlayHelpAsync(2003).FireAndForget();
        }

        private void SetExpeditionTicket(int value)
        {
            // The raw count is only formatted here; no clamping or range check is applied.
            _ticketCountValueText.text = string.Format(TermDefinition.ExpeditionSelectionDialog.TicketCountsFormat, value);
        }

        private void SetContentModels(ExpeditionSelectionContentModel[] value)
        {
            // Giving the list view the array makes it build one item view per content model, in
            // the array's order.
            _contentListView.DataContext = value;
            DataContextDisposables.Add(
                _contentListView.ItemClicked
                    .Subscribe(x =>
                    {
                        // The clicked item is cast back to ExpeditionSelectionContentModel, so the
                        // list must hold only that type. Each click starts its own coroutine and
                        // nothing waits for it.
                        SelectExpeditionIterator((ExpeditionSelectionContentModel)x).StartCoroutine().FireAndForget();
                    })
            );
        }

        private void SetCompleteInstantlyRemainingCount(int value)
        {
            _availableCountValueText.text = string.Format(TermDefinition.ExpeditionSelectionDialog.AvailableCountsFormat, value);
        }

        private void OnStart()
        {
            // On a new data context, every displayed value is refreshed at once; a null context
            // leaves the old texts in place.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
                SetExpeditionTicket(ViewModel == null ? default : ViewModel.ExpeditionTicket);
                SetContentModels(ViewModel == null ? default : ViewModel.ContentModels);
                SetCompleteInstantlyRemainingCount(ViewModel == null ? default : ViewModel.CompleteInstantlyRemainingCount);
            });
            // Only ExpeditionTicket, ContentModels and CompleteInstantlyRemainingCount are
            // handled; notifications for any other property name change nothing here.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(ExpeditionSelectionDialogModel.ExpeditionTicket):
                        SetExpeditionTicket(ViewModel == null ? default : ViewModel.ExpeditionTicket);
                        break;
                    case nameof(ExpeditionSelectionDialogModel.ContentModels):
                        SetContentModels(ViewModel == null ? default : ViewModel.ContentModels);
                        break;
                    case nameof(ExpeditionSelectionDialogModel.CompleteInstantlyRemainingCount):
                        SetCompleteInstantlyRemainingCount(ViewModel == null ? default : ViewModel.CompleteInstantlyRemainingCount);
                        break;
                }
            });
            // Covers a model that was assigned before these subscriptions existed and so raised no
            // DataContextChanged they could see.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetExpeditionTicket(ViewModel == null ? default : ViewModel.ExpeditionTicket);
                SetContentModels(ViewModel == null ? default : ViewModel.ContentModels);
                SetCompleteInstantlyRemainingCount(ViewModel == null ? default : ViewModel.CompleteInstantlyRemainingCount);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            // Bindings are wired before the static labels and gamepad handlers are set up.
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.ExpeditionSelectionDialog.Title;
            _ticketCountLabelText.text = TermDefinition.ExpeditionSelectionDialog.TicketCounts;
            _availableCountLabelText.text = TermDefinition.ExpeditionSelectionDialog.AvailableCounts;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _buyTicketButton.Label = TermDefinition.ExpeditionSelectionDialog.BuyTicket;
            var gamePad = this.GetDataBagValue<GamePadController>();
            // B and the close button both close the dialog without a result; the handler lives in
            // Disposables.
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
            gamePad.ClickButtonDown(GamePadController.ButtonType.Y, _buyTicketButton, Disposables, () =>
            {
                // The ticket shop dialog is opened over this one and not awaited, so this dialog
                // stays open and interactive behind it.
                TicketShopDialogModel model = this.GetDataBagValue<DialogModelFactory>().CreateTicketShop();
                this.GetDialogGroup().ShowAsync(model).FireAndForget();
            });
            
            // The scroll helper reports an index into the list, and that index is used to read
            // ItemsSource, so it must be in range for the current items.
            Disposables.Add(new GamePadScroll(
                this.GetDataBagValue<GamePadController>(),
                _scrollRect,
                index =>
                {
                    var viewModel = (ExpeditionSelectionContentModel)_contentListView.ItemsSource[index];
                    SelectExpeditionIterator(viewModel).StartCoroutine().FireAndForget();
                })
            );
        }
        
        private IEnumerator SelectExpeditionIterator(ExpeditionSelectionContentModel data)
        {
            // Unlocked: open the detail dialog and wait for its bool result. For example, if the
            // user confirms there, the result is true and this dialog closes with data.Master; a
            // false result leaves it open.
            if (!data.IsLocked)
            {
                ExpeditionDetailDialogModel model = this.GetDataBagValue<DialogModelFactory>().CreateExpeditionDetail(data.Master.Id);
                var dialog = this.GetDialogGroup().ShowAsync<bool>(model);
                yield return dialog;
                if (dialog.Result)
                {
                    Close(data.Master);
                }

                yield break;
            }

            // Locked: what happens depends on the unlock condition kind. An unlock condition with
            // any other discriminator shows nothing.
            switch (data.Master.UnlockCondition.Discriminator)
            {
                case UnlockConditionType.StageProgress:
                case UnlockConditionType.OtherExpedition:
                    yield return this.GetDialogGroup().ShowAsync(data.Master.UnlockMessage);
                    break;
                case UnlockConditionType.Paid:
                    // Only the Paid kind carries a ProductMaster, which the purchase dialog is
                    // built from along with the expedition-specific confirm and complete message
                    // formats.
                    var unlockCondition = (UnlockConditionPaid) data.Master.UnlockCondition;
                    PurchaseDialogModel model = this.GetDataBagValue<DialogModelFactory>().CreatePurchase(unlockCondition.ProductMaster, TermDefinition.PurchaseDialog.ConfirmPurchaseExpeditionMessageFormat, TermDefinition.PurchaseDialog.CompletedPurchaseExpeditionMessageFormat);
                    yield return this.GetDialogGroup().ShowAsync(model);
                    break;
            }
        }
    }
}
