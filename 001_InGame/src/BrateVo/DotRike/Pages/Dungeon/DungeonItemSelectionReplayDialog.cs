/*
 * Shows a read-only replay of an item choice: the bag list with the used item marked, plus either
 * the item underfoot or an empty-underfoot text, and then it closes itself after WaitSecond
 * seconds. SetBindingThis does all the binding. StartInternal reaches it through OnStart, either
 * at once when a model is already present or later through DataContextChanged. The property-change
 * switch takes no action for any property.
 */
using System;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonItemSelectionReplayDialogModel))]
	public class DungeonItemSelectionReplayDialog : ResultDialogBase<InGame.DungeonItem>, IDataContextType
	{
		[SerializeField] private ListView _baggageItemList = default!;
		[SerializeField] private Text _footItemHeaderText = default!;
		[SerializeField] private ContentControl _footItemContent = default!;
		[SerializeField] private Text _footItemListText = default!;

		const float WaitSecond = 2.5f;

		Type IDataContextType.DataContextType => typeof(DungeonItemSelectionReplayDialogModel);

		public new DungeonItemSelectionReplayDialogModel ViewModel => (DungeonItemSelectionReplayDialogModel)DataContext;

		void SetBindingThis(DungeonItemSelectionReplayDialogModel value)
    {
	    var items = value.CreateDungeonItemSelectionContentModels();
	    _baggageItemList.DataContext = items.ToArray();
	    var footContentModel = value.CreateFootContentModelOrNull();
	    if (footContentModel != null)
	    {
		    _footItemListText.text = "";
		    _footItemContent.DataContext = footContentModel;
	    }
	    else
	    {
		    _footItemListText.text = TermDefinition.DungeonItemSelectionReplayDialog.UnderFootIsEmpty;
	    }
	    
	    var grid = _baggageItemList.GetComponent<GridLayoutGroup>();
	    // When a crystal was used and the entries fit within the grid's constraint count, cells
	    // widen to 580 and horizontal spacing drops to 0. Count() runs the generator again to
	    // count them.
	    if (value.UseCrystal && items.Count() <= grid.constraintCount)
	    {
		    grid.cellSize = new Vector2(580.0f, grid.cellSize.y);
		    grid.spacing = new Vector2(0, grid.spacing.y);
	    }

			// Each binding pass schedules a close WaitSecond (2.5) seconds later.
			TaskHelper.Delay(WaitSecond, this).OnSuccess(() => Close());
    }

		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null)
				{
					return;
				}
				SetBindingThis(ViewModel);
			});

			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					case nameof(ViewModel.SelectedItemIndex):
						break;
					case nameof(ViewModel.FootItem):
						break;
				}
			});
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			// Subscriptions are made here, so a data context set before start is handled only by
			// the direct check at the end of OnStart.
			OnStart();
			this.Play(SoundEffects.SystemOpenDialog);
			_footItemHeaderText.text = TermDefinition.DungeonItemSelectionReplayDialog.UnderFoot;
		}
	}
}
