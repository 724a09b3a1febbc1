/*
 * Shows a trap's icon, name and description and returns a TrapActionType. The result is Fire for
 * the tread button or A, and Close for the close button or B. The model reads all three values
 * straight from the Trap on each get, so the view refreshes them on context change, on matching
 * property notifications, and once at start.
 */
using InGame;
using WelneLio;
using WelneLio.UI.Controls;
using WelneLio.UI.Controls.Extensions;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using System;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonTrapOperationDialogModel))]
	public class DungeonTrapOperationDialog : ResultDialogBase<TrapActionType>, IDataContextType, IAudioConsumer
	{
		[SerializeField]
		Text _titleText;
		[SerializeField]
		Image _trapIconImage;
		[SerializeField]
		Text _descriptionText;
		[SerializeField]
		CommonButton _closeButton;
		[SerializeField]
		CommonButton _useButton;

		Type IDataContextType.DataContextType => typeof(DungeonTrapOperationDialogModel);

		public DungeonTrapOperationDialogModel ViewModel => (DungeonTrapOperationDialogModel)DataContext;

		/// <summary>
		/// Builds the sprite path from the trap's image name; for example, the name "pit" gives
		/// Images/Trap/trap_pit. The sprite is loaded through the asset bundle loader.
		/// </summary>
		private void SetTrapImageName(string value)
		{
			var path = $"Images/Trap/trap_{value}";
			_trapIconImage.SetSprite(AssetBundleAssetLoader.Load<Sprite>(path), false);
		}

		private void SetTrapName(string value)
		{
			_titleText.text = value;
		}

		private void SetTrapDescription(string value)
		{
			_descriptionText.text = value;
		}

		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				var viewModel = ViewModel;
				if (viewModel == null) return;
				SetTrapImageName(viewModel?.TrapImageName);
				SetTrapName(viewModel?.TrapName);
				SetTrapDescription(viewModel?.TrapDescription);
			});
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				var propertyName = value.EventArgs.PropertyName;
				switch (propertyName)
				{
					case nameof(DungeonTrapOperationDialogModel.TrapImageName):
						SetTrapImageName(ViewModel?.TrapImageName);
						break;
					case nameof(DungeonTrapOperationDialogModel.TrapName):
						SetTrapName(ViewModel?.TrapName);
						break;
					case nameof(DungeonTrapOperationDialogModel.TrapDescription):
						SetTrapDescription(ViewModel?.TrapDescription);
						break;
				}
			});
			if (ViewModel != null)
			{
				SetTrapImageName(ViewModel?.TrapImageName);
				SetTrapName(ViewModel?.TrapName);
				SetTrapDescription(ViewModel?.TrapDescription);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();

			this.Play(SoundEffects.SystemOpenDialog);

			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = BrateVo.DotRike.ResourceModel.SoundEffects.SystemCancel;
			_useButton.Label = TermDefinition.Common.Tread;
			var gamePad = this.GetDataBagValue<GamePadController>();
			// Each button closes with an explicit action, so the caller can tell declining apart
			// from stepping on the trap.
			gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, this.Disposables, () => Close(TrapActionType.Close));
			gamePad.ClickButtonDown(GamePadController.ButtonType.A, _useButton, this.Disposables, () => Close(TrapActionType.Fire));
		}
	}

	/// <summary>
	/// Read-only wrapper over a Trap.
	/// </summary>
	public class DungeonTrapOperationDialogModel : BindableBase
	{
		public DungeonTrapOperationDialogModel(Trap trap)
		{
			_trap = trap;
		}

		/// <summary>
		/// Computed properties that raise no notifications; they reflect whatever the wrapped Trap
		/// returns at the time of the call.
		/// </summary>
		public string TrapImageName => _trap.ImageName;

		public string TrapName => _trap.Name;

		public string TrapDescription => _trap.Desc;

		Trap _trap;
	}
}
