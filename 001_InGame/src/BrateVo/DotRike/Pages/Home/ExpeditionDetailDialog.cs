/*
 * Shows the details of one expedition in a dialog that closes with true when the player decides
 * and with false when they go back. StartInternal sets the fixed labels and sounds and binds the A
 * and B pad buttons to the decide and back buttons. It then calls OnStart, which copies the name,
 * description, time and ticket count from the view model and wires the rewards button. That button
 * opens a reward list dialog built from the model's expedition rewards.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ExpeditionDetailDialogModel))]
    public class ExpeditionDetailDialog : ResultDialogBase<bool>, IDialogUser, IComposite, IAudioConsumer
    {
        [SerializeField] private Text _titleText = default;
        [SerializeField] private Text _timeLabelText = default;
        [SerializeField] private Text _timeValueText = default;
        [SerializeField] private Text _ticketLabelText = default;
        [SerializeField] private Text _ticketValueText = default;
        [SerializeField] private Text _descriptionText = default;
        [SerializeField] private CommonButton _rewardsButton = default;
        [SerializeField] private CommonButton _backButton = default;
        [SerializeField] private CommonButton _decideButton = default;

        public ExpeditionDetailDialogModel ViewModel => (ExpeditionDetailDialogModel)DataContext;

        void SetBindingThis(ExpeditionDetailDialogModel value)
        {
            _titleText.text = value.Name;
            _descriptionText.text = value.Description;
            _timeValueText.text = value.NecessaryTime.FormatDigital();
            // A ticket count of zero shows the no-tickets term instead of the digit 0, while any
            // other count, such as 3, is shown as its number.
            _ticketValueText.text = value.RequiredTicketCount == 0 ? TermDefinition.ExpeditionDetailDialog.NoTicketsRequired : value.RequiredTicketCount.ToString();
            // The Y-button handler captures value and is registered with DataContextDisposables,
            // unlike the A and B handlers in StartInternal, which use Disposables.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.Y, _rewardsButton, DataContextDisposables, () =>
            {
                // Rewards are enumerated only when the button is pressed, so the owned-headgear
                // flags reflect that moment.
                var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateRewardList(value.GetExpeditionRewards().ToArray());
                this.GetDialogGroup().ShowAsync(dialogModel).FireAndForget();
            });
        }

            void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
            });
            // The switch has no cases, so a property change in the model refreshes nothing, and
            // only a new data context rebinds the texts.
            SourcePropertyChangedEvent.Subscribe(e =>
            {
                string propertyName = e.EventArgs.PropertyName;
                switch (propertyName)
                {
                }
            });
            // Binds a context that is already present when Start runs, besides the later ones
            // reported by the subscription above.
            if (ViewModel == null) return;
            SetBindingThis(ViewModel);
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _timeLabelText.text = TermDefinition.ExpeditionDetailDialog.RequiredTime;
            _ticketLabelText.text = TermDefinition.ExpeditionDetailDialog.RequiredTicketCounts;
            _rewardsButton.Label = TermDefinition.RewardListDialog.Title;
            _decideButton.Label = TermDefinition.Common.Decide;
            _backButton.Label = TermDefinition.Common.Back;

            _decideButton.Sound = SoundEffects.SystemOk;
            _backButton.Sound = SoundEffects.SystemCancel;

            var gamePadController = this.GetDataBagValue<GamePadController>();
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _decideButton, Disposables, () =>  Close(true));
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _backButton, Disposables, () => Close(false));
        }
    }
}
