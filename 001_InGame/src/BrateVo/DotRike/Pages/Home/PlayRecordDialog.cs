/*
 * Shows the player's play record: total dungeon play time, and gallery and ranch progress as count
 * texts with sliders. Both reward buttons open the gallery reward selection dialog, with a
 * different flag for each. The view model takes a snapshot of the counts when it is constructed.
 * The view applies them at start, on data-context change, and on property-change notifications
 * matching these names.
 */
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using InGame;
using WelneLio;
using WelneLio.Common;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
using System;
using System.Linq;
using TaskNavigation;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike.UI;
using WelneLio.Inventories;
using GeneratedCommon.Tasks;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(PlayRecordDialogModel))]
	public class PlayRecordDialog : DialogBase
	{
		[SerializeField]
		Text _titleText = null;
		[SerializeField]
		Text _totalPlayTimeLabelText = null;
		[SerializeField]
		Text _totalPlayTimeValueText = null;
		[SerializeField]
		Text _galleryProgressLabelText = null;
		[SerializeField]
		Text _galleryProgressValueText = null;
		[SerializeField]
		Slider _galleryProgressSlider = null;
		[SerializeField]
		CommonButton _galleryRewardButton = null;
		[SerializeField]
		Text _ranchProgressLabelText = null;
		[SerializeField]
		Text _ranchProgressValueText = null;
		[SerializeField]
		Slider _ranchProgressSlider = null;
		[SerializeField]
		CommonButton _ranchRewardButton = null;
		[SerializeField]
		CommonButton _closeButton = null;

		#region BindingProperty

		public PlayRecordDialogModel ViewModel
		{
			get { return (PlayRecordDialogModel)DataContext; }
		}

		void SetBindingThis(PlayRecordDialogModel value)
		{
			var gamePad = this.GetDataBagValue<GamePadController>();
			// B closes the dialog. A is bound to both reward buttons, each opening its own
			// selection.
			gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables, () => Close());
			gamePad.ClickButtonDown(GamePadController.ButtonType.A, _galleryRewardButton, DataContextDisposables, () =>
			{
				// The same factory call is made with false here and true for the ranch button, so
				// one dialog type serves both.
				var model = this.GetDataBagValue<DialogModelFactory>().CreateGalleryRewardSelection(false);
				this.GetDialogGroup().ShowAsync<GalleryRewardSelectionDialogModel>(model).FireAndForget();
			}); 
			gamePad.ClickButtonDown(GamePadController.ButtonType.A, _ranchRewardButton, DataContextDisposables, () =>
			{
				var model = this.GetDataBagValue<DialogModelFactory>().CreateGalleryRewardSelection(true);
				this.GetDialogGroup().ShowAsync<GalleryRewardSelectionDialogModel>(model).FireAndForget();
			});
		}
		private void SetTotalDungeonPlayTimeSeconds(int value)
		{
			// The seconds become a TimeSpan before formatting. For example, 3725 seconds is 1
			// hour, 2 minutes and 5 seconds, passed to FormatDigital.
			_totalPlayTimeValueText.text = TimeSpan.FromSeconds(value).FormatDigital();
		}
		private void SetGalleryCount(Fraction<int> value)
		{
			// The text shows the fraction, and the slider takes ToProgress's result cast to float.
			_galleryProgressValueText.text = value.Format();
			_galleryProgressSlider.value = (float)value.ToProgress();
		}
		private void SetRanchCount(Fraction<int> value)
		{
			_ranchProgressValueText.text = value.Format();
			_ranchProgressSlider.value = (float)value.ToProgress();
		}
		#endregion

		#region Action
		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
						{
							if (ViewModel == null) return;

							SetBindingThis(ViewModel);
							// A missing play time falls back to 0, which displays as a zero
							// duration.
							SetTotalDungeonPlayTimeSeconds(ViewModel?.TotalDungeonPlayTimeSeconds ?? 0);
							SetGalleryCount(ViewModel?.GalleryCount);
							SetRanchCount(ViewModel?.RanchCount);
						});

			// Each known property name refreshes only its own field. Other names are ignored.
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					case nameof(PlayRecordDialogModel.TotalDungeonPlayTimeSeconds):
						SetTotalDungeonPlayTimeSeconds(ViewModel?.TotalDungeonPlayTimeSeconds ?? 0);
						break;
					case nameof(PlayRecordDialogModel.GalleryCount):
						SetGalleryCount(ViewModel?.GalleryCount);
						break;
					case nameof(PlayRecordDialogModel.RanchCount):
						SetRanchCount(ViewModel?.RanchCount);
						break;
				}
			});

			// Applies a data context that already existed before OnStart subscribed.
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
				SetTotalDungeonPlayTimeSeconds(ViewModel?.TotalDungeonPlayTimeSeconds ?? 0);
				SetGalleryCount(ViewModel?.GalleryCount);
				SetRanchCount(ViewModel?.RanchCount);
			}
		}
		#endregion

		#region MonoBehaviourImplement
		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
			this.Play(SoundEffects.SystemOpenDialog);
			// 表示内容
			_titleText.text = TermDefinition.MemoriesDialog.BattleRecord;
			_totalPlayTimeLabelText.text = TermDefinition.PlayRecordDialog.TotalPlayTimeLabel;
			_galleryProgressLabelText.text = TermDefinition.PlayRecordDialog.GalleryProgressLabel;
			_ranchProgressLabelText.text = TermDefinition.PlayRecordDialog.RanchProgressLabel;
			_galleryRewardButton.Label = TermDefinition.PlayRecordDialog.RewardDetail;
			_ranchRewardButton.Label = TermDefinition.PlayRecordDialog.RewardDetail;
			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = SoundEffects.SystemCancel;
		}
		#endregion
	}
	#region ViewModel
	/// <summary>
	/// Holds a snapshot of dungeon play time and gallery and ranch counts read at construction. It
	/// keeps the gallery model for looking up opened gallery gift ids.
	/// </summary>
	public class PlayRecordDialogModel : DisposeOnDetachingBindableBase
	{
		Game.Children.GalleryModel _galleryModel;

		public int TotalDungeonPlayTimeSeconds { get; private set; }
		public Fraction<int> GalleryCount { get; private set; }
		public Fraction<int> RanchCount { get; private set; }

		public PlayRecordDialogModel(MasterRepository masters, Game.Children.DungeonModel dungeonModel, Game.Children.GalleryModel galleryModel)
		{
			_galleryModel = galleryModel;

			TotalDungeonPlayTimeSeconds = dungeonModel.TotalDungeonPlayTimeSeconds;
			// The numerator is the current gallery count and the denominator the gallery total, so
			// 30 of 120 is stored as 30 over 120.
			GalleryCount = new Fraction<int>(galleryModel.GetGalleryCurrentCount(), galleryModel.GetGalleryTotalCount());
			// Tamed count over taming-capable count, read once and not refreshed later.
			RanchCount = new Fraction<int>(galleryModel.GetTamedCount(), galleryModel.GetCanTameCount());
		}

		/// <summary>
		/// True when the given gift master id is among the gallery's opened gift ids.
		/// </summary>
		private bool IsAcquiredReward(int giftMasterId)
		{
			return _galleryModel.OpenedGalleryGiftIds.Contains(giftMasterId);
		}
	}
	#endregion
}
