/*
 * Runs the in-dungeon settings dialog. The dialog model builds one content entry per setting from
 * an OptionModel and rebuilds the whole array after every toggle, so the list view gets a new
 * ContentModels value and redraws every label. List clicks and gamepad scroll selections both go
 * through OnItemClickedIterator, which either opens the sound dialog or calls a toggle on the
 * model. Options are written out through SaveClientConfig when the dialog is closing and when the
 * app is paused or quit.
 */
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using WelneLio.UI.Controls.Extensions;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonSettingDialogModel))]
	public class DungeonSettingDialog : DialogBase, IDataContextType, IDialogUser, IAudioConsumer
	{
		[SerializeField]
		Text _titleText;
		[SerializeField]
		ScrollRect _scrollRect;
		[SerializeField]
		ListView _contentListView;
		[SerializeField]
		CommonButton _closeButton;

		Type IDataContextType.DataContextType => typeof(DungeonSettingDialogModel);

		public DungeonSettingDialogModel ViewModel => (DungeonSettingDialogModel)DataContext;

		/// <summary>
		/// Runs with the current model on each data context change. Every subscription goes into
		/// DataContextDisposables, so these bindings belong to that context. Touch clicks and
		/// gamepad selection start the same coroutine fire-and-forget, so the handler does not wait
		/// for a nested sound dialog.
		/// </summary>
		private void SetBindingThis(DungeonSettingDialogModel value)
		{
			DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe((DungeonSettingContentModel x) =>
			{
				TaskHelper.StartCoroutine(OnItemClickedIterator(value, x.SettingType)).FireAndForget();
			}));

            var gamePadSetting = this.GetDataBagValue<GamePadController>();
            DataContextDisposables.Add(new GamePadScroll(gamePadSetting, _scrollRect, (index) =>
            {
                // The index from the scroll helper is looked up directly in ItemsSource, so it has
                // to fall within the five entries the model builds.
                var viewModel = (DungeonSettingContentModel)_contentListView.ItemsSource[index];
                TaskHelper.StartCoroutine(OnItemClickedIterator(value, viewModel.SettingType)).FireAndForget();
            }));

            // Saving on both pause or quit and on Closing keeps option changes even if the app is
            // suspended while the dialog is open.
            var suspend = this.GetDataBagValue<ISuspend>();
			DataContextDisposables.Add(suspend.PausedOrQuitted.Subscribe(_ =>
			{
				value.SaveClientConfig();
			}));
			DataContextDisposables.Add(Closing.Subscribe(_ =>
			{
				value.SaveClientConfig();
			}));
        }

		private void SetContentModels(DungeonSettingContentModel[] value)
		{
			_contentListView.DataContext = value;
		}

		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				var viewModel = ViewModel;
				if (viewModel == null) return;
				SetBindingThis(viewModel);
				SetContentModels(viewModel?.ContentModels);
			});
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				var propertyName = value.EventArgs.PropertyName;
				switch (propertyName)
				{
					case nameof(DungeonSettingDialogModel.ContentModels):
						SetContentModels(ViewModel?.ContentModels);
						break;
				}
			});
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

			_titleText.text = TermDefinition.DungeonSettingDialog.Title;
			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = BrateVo.DotRike.ResourceModel.SoundEffects.SystemCancel;

            // The gamepad B button acts as the close button.
            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, this.Disposables, () => Close());
		}

		/// <summary>
		/// Only Sound waits on a nested dialog. The other kinds flip one option and let Invalidate
		/// rebuild the labels, which reach the view through the ContentModels change notification.
		/// </summary>
		private IEnumerator OnItemClickedIterator(DungeonSettingDialogModel value, DungeonSettingType settingType)
		{
			switch (settingType)
			{
				case DungeonSettingType.Sound:
					var dm1 = this.GetDataBagValue<DialogModelFactory>().CreateSoundSetting();
					yield return this.GetDialogGroup().ShowAsync(dm1, null);
					break;
				case DungeonSettingType.LeftHand:
					value.ToggleIsLeftHanded();
					break;
				case DungeonSettingType.Dash:
					value.ToggleDashMode();
					break;
				case DungeonSettingType.DefaultDashType:
					value.ToggleDefaultDashType();
					break;
				case DungeonSettingType.GamePad:
					// With no pad connected, a notice is shown without waiting. The toggle below
					// then forces IsUseGamePad to false instead of flipping it.
					if (!GamePadController.IsConnected)
					{
						this.GetDialogGroup().ShowAsync(TermDefinition.OptionMenuDialog.GamePadNotConnected, null).FireAndForget();
                    }
					value.ToggleIsUseGamePad();
					break;
			}
		}
	}

	/// <summary>
	/// Holds the OptionModel being edited. ContentModels is the view-facing snapshot derived from
	/// it and is rebuilt whole after each change.
	/// </summary>
	public class DungeonSettingDialogModel : BindableBase
	{
		OptionModel _optionModel;

		public DungeonSettingDialogModel(OptionModel optionModel)
		{
			_optionModel = optionModel;

			// Builds the first array so the view has entries as soon as it binds.
			this.Invalidate();
		}

		/// <summary>
		/// Yields entries in a fixed order: sound, left hand, dash, default dash type, gamepad.
		/// That is also the index order used by gamepad selection. The dash text is inverted:
		/// IsDashModeDisabled true shows the Off text.
		/// </summary>
		private IEnumerable<DungeonSettingContentModel> CreateContentModels()
		{
			yield return new DungeonSettingContentModel(TermDefinition.DungeonSettingDialog.SoundSetting, DungeonSettingType.Sound);

			var leftHandString = _optionModel.IsLeftHanded ? TermDefinition.DungeonSettingDialog.LeftHandSetting_On : TermDefinition.DungeonSettingDialog.LeftHandSetting_Off;
			var leftHandLabel = string.Format(TermDefinition.DungeonSettingDialog.LeftHandSetting_LabelFormat, leftHandString);
			yield return new DungeonSettingContentModel(leftHandLabel, DungeonSettingType.LeftHand);

			var dashString = _optionModel.IsDashModeDisabled ? TermDefinition.DungeonSettingDialog.DashSetting_Off : TermDefinition.DungeonSettingDialog.DashSetting_On;
			var dashLabel = string.Format(TermDefinition.DungeonSettingDialog.DashSetting_LabelFormat, dashString);
			yield return new DungeonSettingContentModel(dashLabel, DungeonSettingType.Dash);

			var autoDashLabel = _optionModel.DefaultIsAutoDash ? TermDefinition.DungeonSettingDialog.AutoDash_On : TermDefinition.DungeonSettingDialog.AutoDash_Off;
			var defaultAutoDashLabel = string.Format(TermDefinition.DungeonSettingDialog.DefaultIsAutoDashFormat, autoDashLabel);
			yield return new DungeonSettingContentModel(defaultAutoDashLabel, DungeonSettingType.DefaultDashType);

			var gamePadLabel = _optionModel.IsUseGamePad.Format(TermDefinition.DungeonSettingDialog.UseGamePadFormat);
			yield return new DungeonSettingContentModel(gamePadLabel, DungeonSettingType.GamePad);
		}

		private void Invalidate()
		{
			// ToArray produces a new array on each call, so the stored reference changes every
			// time.
			ContentModels = CreateContentModels().ToArray();
		}

		public void ToggleIsLeftHanded()
		{
			_optionModel.IsLeftHanded = !_optionModel.IsLeftHanded;
			this.Invalidate();
		}

		public void ToggleDashMode()
		{
			_optionModel.IsDashModeDisabled = !_optionModel.IsDashModeDisabled;
			this.Invalidate();
		}

		public void ToggleDefaultDashType()
		{
			_optionModel.DefaultIsAutoDash = !_optionModel.DefaultIsAutoDash;
			this.Invalidate();
		}

        public void ToggleIsUseGamePad()
        {
            // Example: with no pad connected, both true and false become false. The value is
            // flipped only when a pad is connected.
            _optionModel.IsUseGamePad = GamePadController.IsConnected ? !_optionModel.IsUseGamePad : false;
            this.Invalidate();
        }

		public void SaveClientConfig()
		{
			_optionModel.SaveClientConfig();
		}

		/// <summary>
		/// Cached event args, reused for every ContentModels change notification.
		/// </summary>
		static readonly System.ComponentModel.PropertyChangedEventArgs ContentModelsProperty = new System.ComponentModel.PropertyChangedEventArgs(nameof(ContentModels));

		/// <summary>
		/// The backing storage lives in a struct field so SetProperty can take a ref to it.
		/// </summary>
		struct NotifyRecord
		{
			public DungeonSettingContentModel[] ContentModels;
		}

		NotifyRecord _value;

		/// <summary>
		/// プロパティ ContentModels へのアクセッサです
		/// </summary>
		public DungeonSettingContentModel[] ContentModels
		{
			get { return _value.ContentModels; }
			set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
		}
	}
}
