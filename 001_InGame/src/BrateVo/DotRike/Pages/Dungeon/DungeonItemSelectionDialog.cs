/*
 * Lets the player pick a dungeon entry from two tabs, items and monster crystals. Beside the list
 * are buttons to sort, to look underfoot, to close, to scroll, and to open the shop for special
 * meat. Picking a row by tap or by gamepad closes the dialog with a
 * DungeonItemSelectionDialogResult that carries the DungeonItem, the crystal flag and the scroll
 * rect. The other buttons close with the matching factory result. On start, on each data context
 * change and on per-property notifications, the view copies the model's list, title flag and tab
 * counts into its controls. A tab switch is only written back to the model, through SetIsCrystal.
 */
using System;
using System.Collections;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.Common;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonItemSelectionDialogModel))]
	public class DungeonItemSelectionDialog : ResultDialogBase<DungeonItemSelectionDialogResult>, IDataContextType
	{
		[SerializeField] private Text _titleText = default!;
		[SerializeField] private System.Collections.Generic.List<CommonToggle> _tabToggles = default!;
		[SerializeField] private Text _contentListText = default!;
		[SerializeField] private OcScrollRect _scrollRect = default!;
		[SerializeField] private ListView _contentListView = default!;
		[SerializeField] private CommonButton _sortButton = default!;
		[SerializeField] private CommonButton _underfootButton = default!;
		[SerializeField] private CommonButton _closeButton = default!;
		[SerializeField] private CommonButton _upScrollButton = default!;
		[SerializeField] private CommonButton _downScrollButton = default!;
		[SerializeField] private CommonButton _obtainSpecialMeatButton = default!;

		Type IDataContextType.DataContextType => typeof(DungeonItemSelectionDialogModel);

		/// <summary>
		/// Hides the base ViewModel with a typed cast of DataContext, so a non-null context of
		/// another type makes this getter throw.
		/// </summary>
		public new DungeonItemSelectionDialogModel ViewModel => (DungeonItemSelectionDialogModel)DataContext;

		/// <summary>
		/// Puts the tab name on the first line and the count in smaller rich text below it. For
		/// example, a count that formats as 3/20 gives "Item\n&lt;size=24&gt;(3/20)&lt;/size&gt;".
		/// </summary>
		const string TabLabelFormat = "{0}\n<size=24>({1})</size>";

		/// <summary>
		/// The tabs depend on the list order: index 0 is the item tab and index 1 the crystal tab.
		/// With fewer than two entries these getters throw.
		/// </summary>
		CommonToggle ItemTab => _tabToggles[0];
		CommonToggle CrystalTab => _tabToggles[1];

		void SetBindingThis(DungeonItemSelectionDialogModel value)
    {
	    var gamePadController = CompositeExtensions.GetDataBagValue<GamePadController>(this);
	    
			// Both tab states are set from the model before the handlers are attached.
			CrystalTab.IsOn = value.IsCrystal;
			ItemTab.IsOn = !value.IsCrystal;
			_obtainSpecialMeatButton.gameObject.SetActive(value.IsEnemyCaptuableDungeon);
			
			// Left and Right write the choice to the model. The title follows only through the
			// IsCrystal change notification handled in OnStart.
			gamePadController.ToggleChangedButtonDown(GamePadController.ButtonType.Left, ItemTab,
					DataContextDisposables, _ => value.SetIsCrystal(false));
			gamePadController.ToggleChangedButtonDown(GamePadController.ButtonType.Right, CrystalTab,
					DataContextDisposables, _ => value.SetIsCrystal(true));

			gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, _underfootButton, DataContextDisposables,
					() => Close(DungeonItemSelectionDialogResult.CreateShowFoot()), false);
			gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables,
					() => Close(DungeonItemSelectionDialogResult.CreateClose()), false);

			gamePadController.ClickButtonDown(GamePadController.ButtonType.X, _sortButton, DataContextDisposables, () =>
			{
				value.SortItems();
			}, false);

			gamePadController.ClickButtonDown(GamePadController.ButtonType.X, _obtainSpecialMeatButton,
					DataContextDisposables, () =>
					{
						// With a full bag, the dialog stays open and shows the bag-full message.
						// Otherwise it closes with the shop result.
						if (value.IsItemFull)
						{
							TaskHelper.StartCoroutine(ShowItemFullDialogIterator(), null).FireAndForget();
						}
						else
						{
							Close(DungeonItemSelectionDialogResult.CreateDungeonShop());
						}
					}, false);

			// The up button scrolls to the top (a normalized position of 1) and the down button to
			// the bottom (0).
			DataContextDisposables.Add(_upScrollButton.Click.Subscribe(() => SetScrollPosition(1.0f)));
			DataContextDisposables.Add(_downScrollButton.Click.Subscribe(() => SetScrollPosition(0.0f)));

			// Tapping a row closes the dialog with that row's DungeonItem and the crystal flag
			// current at the moment of the tap.
			_contentListView.SubscribeResult<InGame.DungeonItem>(
					x => Close(DungeonItemSelectionDialogResult.CreateSelectItem(x, value.IsCrystal, _scrollRect)));

			DataContextDisposables.Add(new GamePadScroll(
					CompositeExtensions.GetDataBagValue<GamePadController>(this),
					_scrollRect, index =>
			{
				// The gamepad index counts only active list items. For example, if the first entry
				// is inactive, index 0 resolves to the second entry; an index past the last active
				// entry makes ElementAt throw.
				var listItem = _contentListView.Items.Where(x => x.activeInHierarchy)
				                               .ElementAt(index)
				                               .GetComponent<IViewResult<InGame.DungeonItem>>();
				Close(DungeonItemSelectionDialogResult.CreateSelectItem(listItem.Result, value.IsCrystal, _scrollRect));
			}));

			UnityAction<Vector2> onChangeScrollPosition = null!;
			// Up is enabled unless the list is at the top, and down unless it is at the bottom. At
			// y = 0.5 both are enabled, and at y = 1 only down is.
			onChangeScrollPosition = v =>
			{
				_upScrollButton.Interactable = v.y < 1.0f;
				_downScrollButton.Interactable = v.y > 0.0f;
			};
			_scrollRect.onValueChanged.RemoveListener(onChangeScrollPosition);
			_scrollRect.onValueChanged.AddListener(onChangeScrollPosition);
			// The model's saved ScrollPosition is applied one frame later instead of immediately.
			TaskHelper.DelayFrame(1).OnSuccess(() => SetScrollPosition(value.ScrollPosition)).FireAndForget();
		}

		void SetContentModels(DungeonItemSelectionContentModelBase[] value)
		{
			// A null or empty array shows the no-items message, and any entry clears it.
			_contentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.Common.NoItemsFoundMessage;
			_contentListView.DataContext = value;
		}

		void SetIsCrystal(bool value)
		{
			// The crystal tab switches the title to the monster crystal term; otherwise the
			// dialog's own title is shown.
			_titleText.text = value ? TermDefinition.Common.MonsterCrystal : TermDefinition.DungeonItemSelectionDialog.Title;
		}

		void SetItemCount(Fraction<int> value)
     {
	     ItemTab.Label = string.Format(TabLabelFormat, TermDefinition.Common.Item, value.Format());
     }

		void SetCrystalCount(Fraction<int> value)
		{
			CrystalTab.Label = string.Format(TabLabelFormat, TermDefinition.Common.Crystal, value.Format());
		}

		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				// A null context returns early, so the bindings and labels from the earlier
				// context are kept.
				if (ViewModel == null)
				{
					return;
				}

				SetBindingThis(ViewModel);
				SetContentModels(ViewModel?.ContentModels);
				SetIsCrystal(ViewModel?.IsCrystal ?? false);
				SetItemCount(ViewModel?.ItemCount);
				SetCrystalCount(ViewModel?.CrystalCount);
			});

			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					case nameof(ViewModel.ContentModels):
						SetContentModels(ViewModel?.ContentModels);
						break;
					case nameof(ViewModel.IsCrystal):
						SetIsCrystal(ViewModel?.IsCrystal ?? false);
						break;
					case nameof(ViewModel.ItemCount):
						SetItemCount(ViewModel?.ItemCount);
						break;
					case nameof(ViewModel.CrystalCount):
						SetCrystalCount(ViewModel?.CrystalCount);
						break;
					// A ScrollPosition change is not applied here; the position is set only once,
					// when SetBindingThis runs.
					case nameof(ViewModel.ScrollPosition):
						break;
				}
			});
			// Covers a data context that was already assigned before Start ran.
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
				SetContentModels(ViewModel?.ContentModels);
				SetIsCrystal(ViewModel?.IsCrystal ?? false);
				SetItemCount(ViewModel?.ItemCount);
				SetCrystalCount(ViewModel?.CrystalCount);
			}
		}

		protected override void AwakeInternal()
		{
			base.AwakeInternal();
			// Both scroll buttons start disabled and are enabled only by the scroll rect's
			// value-changed handler added in SetBindingThis.
			_upScrollButton.Interactable = false;
			_downScrollButton.Interactable = false;
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			// The plain tab labels come first, so the count labels that binding writes in OnStart
			// replace them.
			ItemTab.Label = TermDefinition.Common.Item;
			CrystalTab.Label = TermDefinition.Common.Crystal;
			OnStart();
			
			_sortButton.Label = TermDefinition.DungeonItemSelectionDialog.SortItems;
			_underfootButton.Label = TermDefinition.DungeonItemSelectionDialog.UnderFoot;
			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = SoundEffects.SystemCancel;
		}
		
		/// <summary>
		/// Wraps the bag-full message dialog in an iterator so it can be started through
		/// TaskHelper.StartCoroutine.
		/// </summary>
		IEnumerator ShowItemFullDialogIterator()
		{
			yield return this.GetDialogGroup().ShowAsync(TermDefinition.ShopDialog.BaggageIsFull);
		}

		/// <summary>
		/// Writes Unity's normalized vertical position, where 1 is the top of the list and 0 the
		/// bottom.
		/// </summary>
		void SetScrollPosition(float value)
		{
			_scrollRect.verticalNormalizedPosition = value;
		}
	}
}
