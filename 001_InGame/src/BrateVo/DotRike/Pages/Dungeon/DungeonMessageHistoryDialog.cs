/*
 * Shows the dungeon message history as a scrolling list with a title and a close button. Entries
 * come from the model's ContentModels through SetContentModels, which also toggles a placeholder
 * text when there are none. StartInternal wires the gamepad: B presses the close button, and Up
 * and Down move the scroll, with those subscriptions held in Disposables.
 */
using System;
using System.Linq;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonMessageHistoryDialogModel))]
	public class DungeonMessageHistoryDialog : DialogBase, IDataContextType
	{
		[SerializeField] private Text _titleText = default!;
		[SerializeField] private Text _contentListText = default!;
		[SerializeField] private ScrollRect _scrollRect = default!;
		[SerializeField] private ListView _contentListView = default!;
		[SerializeField] private CommonButton _closeButton = default!;

		Type IDataContextType.DataContextType => typeof(DungeonMessageHistoryDialogModel);

		public new DungeonMessageHistoryDialogModel ViewModel => (DungeonMessageHistoryDialogModel)DataContext;

		void SetContentModels(DungeonMessageHistoryContentModel[] value)
     {
	     // The placeholder text appears only for an array with no entries and is cleared
	     // otherwise; the list view gets the array unchanged, even when it is empty.
	     _contentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.DungeonMessageHistoryDialog.NoMessageHistoriesFoundMessage;
	     _contentListView.DataContext = value;
     }

		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null)
				{
					return;
				}

				SetContentModels(ViewModel?.ContentModels);
			});

			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					case nameof(ViewModel.ContentModels):
						SetContentModels(ViewModel?.ContentModels);
						break;
				}
			});
			if (ViewModel != null)
			{
				SetContentModels(ViewModel?.ContentModels);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
			this.Play(SoundEffects.SystemOpenDialog);
			
			_titleText.text = TermDefinition.DungeonMessageHistoryDialog.Title;
			_closeButton.Label = TermDefinition.Common.Close;
			
			_closeButton.Sound = SoundEffects.SystemCancel;

			var gamePadController = CompositeExtensions.GetDataBagValue<GamePadController>(this);
			gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(), true);
			
			// Each press moves the normalized position by 0.1, Up toward the top (1) and Down
			// toward the bottom (0), so about ten presses cross the whole list.
			Disposables.Add(gamePadController.Up.On.Subscribe(() =>
					_scrollRect.verticalNormalizedPosition += 0.1f));
			Disposables.Add(gamePadController.Down.On.Subscribe(() =>
					_scrollRect.verticalNormalizedPosition -= 0.1f));
		}
	}
}
