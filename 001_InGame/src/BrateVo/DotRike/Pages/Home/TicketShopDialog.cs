/*
 * Ticket shop dialog: binding a TicketShopDialogModel fills a list of ticket products and shows
 * the current ticket count. A click or a gamepad selection on a row starts BuyAsync without
 * awaiting it. BuyAsync either shows the purchase-limit message or opens a purchase dialog for the
 * chosen product. StartInternal sets the fixed labels, plays the open sound and maps gamepad B to
 * closing the dialog.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using BrateVo.DotRike.Dialog;
    using BrateVo.DotRike.UI;
    using BrateVo.DotRike.ResourceModel;
    using TaskNavigation.Behaviours;
    using UnityEngine.UI;
    using TaskNavigation.Navigatables.Dialogs;
    using System;
    using System.Threading.Tasks;
    using TaskNavigation;
    using UnityEngine;
    using System.Linq;
    using UnityEngine.EventSystems;
    using BrateVo.DotRike.Game.Children;
    using BrateVo.DotRike.Pages.Dungeon;
    using WelneLio;
    using WelneLio.UI.Controls;
    using GeneratedCommon.Tasks;

    [DataContextType(typeof(TicketShopDialogModel))]
    public class TicketShopDialog : DialogBase, IDataContextType, IAudioConsumer, IComposite, IDialogUser
    {
        #region Type fields

        [SerializeField] Text _titleText;
        [SerializeField] Text _contentListText;

        [SerializeField] Text _ticketCountLabelText;
        [SerializeField] Text _ticketCountValueText;

        [SerializeField] ScrollRect _scrollRect;
        [SerializeField] ListView _contentListView;

        [SerializeField] CommonButton _closeButton;

        Type IDataContextType.DataContextType => typeof(TicketShopDialogModel);

        public TicketShopDialogModel ViewModel => this.DataContext as TicketShopDialogModel;

        #endregion


        #region Type bindings

        private void SetBindingThis(TicketShopDialogModel value)
        {
            // EmptyIfNull lets a null ContentModels count as empty, and then the list-is-empty
            // text is shown instead of a blank string.
            _contentListText.text = value.ContentModels.EmptyIfNull().Any() ? string.Empty : TermDefinition.ShopDialog.ListIsEmpty;
            _contentListView.DataContext = value.ContentModels;
            // Both purchase hooks go into DataContextDisposables, which ties their subscriptions
            // to the current data context.
            DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe(x =>
            {
                BuyAsync(value, (ExpeditionTicketMaster)x.Master).FireAndForget();
            }));

            DataContextDisposables.Add(new GamePadScroll(this.GetDataBagValue<GamePadController>(), _scrollRect, index =>
            {
                // A gamepad selection gives an index, which ItemsSource resolves to the same
                // content model that the click path uses.
                var content = (TicketShopContentModel)_contentListView.ItemsSource[index];
                BuyAsync(value, content.Master).FireAndForget();
            }));
        }

        private void SetExpeditionTicket(int value)
        {
            _ticketCountValueText.text = string.Format(TermDefinition.ExpeditionSelectionDialog.TicketCountsFormat, value);
        }

        #endregion


        #region Type events

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                var viewModel = this.ViewModel;
                if (viewModel == null)
                {
                    return;
                }

                SetBindingThis(viewModel);
                // A null model shows 0 tickets.
                SetExpeditionTicket(viewModel?.ExpeditionTicket ?? 0);
            });

            // Only ExpeditionTicket changes update the dialog; the list is bound once per context.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(this.ViewModel.ExpeditionTicket):
                        {
                            SetExpeditionTicket(ViewModel?.ExpeditionTicket ?? 0);
                        }
                        break;

                    default:
                        break;
                }
            });

            var viewModel = this.ViewModel;
            if (viewModel != null)
            {
                SetBindingThis(viewModel);
                SetExpeditionTicket(viewModel?.ExpeditionTicket ?? 0);
            }

        }

        protected override void StartInternal()
        {
            base.StartInternal();

            this.OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _titleText.text = TermDefinition.TicketShopDialog.Title;

            this._ticketCountLabelText.text = TermDefinition.ExpeditionSelectionDialog.TicketCounts;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // Gamepad B triggers the close button and Close(); this binding is held in
            // Disposables, not in the per-context disposables.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, this._closeButton, this.Disposables, () => this.Close(), true);
        }
        #endregion

        /// <summary>
        /// A purchase is refused only when the count is strictly above the limit: with a limit of
        /// 10, holding 11 shows the limit message, while holding 10 still opens the purchase
        /// dialog.
        /// </summary>
        private Task BuyAsync(TicketShopDialogModel model, ExpeditionTicketMaster master)
        {
            if (model.ExpeditionTicket > model.ExpeditionTicketPurchaseUpperLimit)
            {
                return this.GetDialogGroup().ShowAsync(TermDefinition.TicketShopDialog.TicketPurchaseUpperLimit);
            }

            // Purchase dialog for the ticket's product, with confirmation and completion messages
            // built from the PurchaseDialog format strings.
            var purchaseDialogModel = this.GetDataBagValue<DialogModelFactory>().CreatePurchase(master.ProductMaster, TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat, TermDefinition.PurchaseDialog.CompletedPurchaseAddesMessageFormat);
            return this.GetDialogGroup().ShowAsync(purchaseDialogModel);
        }
    }


}
