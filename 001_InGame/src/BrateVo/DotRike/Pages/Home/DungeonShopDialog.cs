/*
 * Shows the dungeon shop as a list with the player's medal count. Clicking an entry closes the
 * dialog with that entry's reward item as its result. The B key or the close button closes it
 * without a result, and LB or the tips button replays the help entry that StartAsync plays when
 * the dialog starts. The list and medal text are bound from DungeonShopDialogModel whenever a data
 * context is present.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using GeneratedCommon.Tasks;
    using global::BrateVo.DotRike.Dialog;
    using WelneLio;
    using WelneLio.UI.Controls;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.UI;
    using TaskNavigation.Navigatables.Dialogs;
    using UnityEngine;
    using UnityEngine.UI;
    using UniRx;

    [DataContextType(typeof(DungeonShopDialogModel))]
    public class DungeonShopDialog : ResultDialogBase<RewardItem>, IDataContextType, IDialogUser
    {
        #region Inspector (serialized fields)
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private CommonButton _tipsButton;
        [SerializeField]
        private ScrollRect _scrollRect;
        [SerializeField]
        private ListView _contentListView;
        [SerializeField]
        private Text _medalLabelText;
        [SerializeField]
        private Text _medalValueText;
        [SerializeField]
        private CommonButton _closeButton;
        #endregion

        #region Methods
        Type IDataContextType.DataContextType => typeof(DungeonShopDialogModel);

        public new DungeonShopDialogModel ViewModel => (DungeonShopDialogModel)this.DataContext;

        private void SetBindingThis(DungeonShopDialogModel value)
        {
            // The click handler is registered into DataContextDisposables, so it belongs to the
            // current model. The clicked element's Item.Item becomes the RewardItem result of the
            // dialog.
            this.DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe<DungeonShopContentModel>(x => this.Close(x.Item.Item)));

            // The medal count is written only here. The Medal case in OnStart takes no action.
            _medalValueText.text = value.Medal.ToSeparateString();

            _contentListView.DataContext = value.ContentModels;
        }

        private void OnStart()
        {
            this.DataContextChanged
                .Subscribe(dc =>
                {
                    DungeonShopDialogModel vm = this.ViewModel;
                    if (vm == null) return;

                    this.SetBindingThis(vm);
                });

            this.SourcePropertyChangedEvent
                .Subscribe(value =>
                {
                    switch (value.EventArgs.PropertyName)
                    {
                        case nameof(DungeonShopDialogModel.Medal):
                            break;
                    }
                });

            // Binds a model that was already assigned before the DataContextChanged subscription
            // was created.
            var vm = this.ViewModel;
            if (vm != null) this.SetBindingThis(vm);
        }

		protected override void StartInternal()
		{
			base.StartInternal();

			this.OnStart();

			this.Play(SoundEffects.SystemOpenDialog);

			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = SoundEffects.SystemCancel;

			_titleText.text = TermDefinition.DungeonShopDialog.Title;
			_medalLabelText.text = TermDefinition.ShopPurchaseDialog.PossessionMedal;

			GamePadController gamePadController = this.GetDataBagValue<GamePadController>();

			// Registered into Disposables rather than DataContextDisposables, so these key
			// bindings last for the dialog's whole life and are set up only once, in
			// StartInternal.
			gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, this.Disposables, () =>
			{
				this.Close();
			});

			gamePadController.ClickButtonDown(GamePadController.ButtonType.LB, _tipsButton, this.Disposables, () =>
			{
				// Forces the same help entry that StartAsync plays, even if it has already been
				// seen.
				this.GetDataBagValue<HelpManager>().ForcePlayHelpAsync(5900).FireAndForget();
			});
		}

		protected override Task StartAsync(CancellationToken ct)
		{
			return this.GetDataBagValue<HelpManager>().PlayHelpAsync(5900);
		}

		#endregion
	}
}
