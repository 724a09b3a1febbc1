/*
 * Lets the player pick one dungeon item as the target of an operation and returns it as the dialog
 * result. The model wraps each item in a selection entry with an equipped flag and records an
 * operation mode. The view uses the mode only for the title and description text and hands the
 * entries to its list view. Picking an entry by touch or gamepad closes the dialog with that item.
 * B or the close button calls the parameterless Close instead.
 */
using InGame;
using WelneLio;
using WelneLio.UI.Controls;
using WelneLio.UI.Controls.Extensions;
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
	[DataContextType(typeof(DungeonTargetItemSelectionDialogModel))]
	public class DungeonTargetItemSelectionDialog : ResultDialogBase<DungeonItem>, IDataContextType, IAudioConsumer
	{
		[SerializeField]
		Text _titleText;
		[SerializeField]
		Text _descriptionText;
		[SerializeField]
		ScrollRect _scrollRect;
		[SerializeField]
		ListView _contentListView;
		[SerializeField]
		CommonButton _closeButton;

		Type IDataContextType.DataContextType => typeof(DungeonTargetItemSelectionDialogModel);

		public DungeonTargetItemSelectionDialogModel ViewModel => (DungeonTargetItemSelectionDialogModel)DataContext;

		/// <summary>
		/// Mode picks the texts. Identification has its own title and description. Normal, or any
		/// mode not listed here, falls back to the item-swap texts.
		/// </summary>
		private void SetBindingThis(DungeonTargetItemSelectionDialogModel value)
		{
			if (value.Mode == DungeonItemOperationMode.RedrawBonusAbility)
			{
				_titleText.text = TermDefinition.DungeonTargetItemSelectionDialog.Title;
				_descriptionText.text = TermDefinition.DungeonTargetItemSelectionDialog.RedrawBonusAbility;
			}
			else if(value.Mode == DungeonItemOperationMode.IncreaseUsageCountForWand)
			{
				_titleText.text = TermDefinition.DungeonTargetItemSelectionDialog.Title;
				_descriptionText.text = TermDefinition.DungeonTargetItemSelectionDialog.IncreaseUsageCountForWand;
			}
			else if(value.Mode == DungeonItemOperationMode.IdentifyItem)
			{
				_titleText.text = TermDefinition.DungeonItemIdentificationDialog.Title;
				_descriptionText.text = TermDefinition.DungeonItemIdentificationDialog.Description;
			}
			else if(value.Mode == DungeonItemOperationMode.RemoveCurse)
			{
				_titleText.text = TermDefinition.DungeonTargetItemSelectionDialog.Title;
				_descriptionText.text = TermDefinition.DungeonTargetItemSelectionDialog.RemoveCurse;
			}
			else if (value.Mode == DungeonItemOperationMode.RepairEquipment)
			{
				_titleText.text = TermDefinition.DungeonTargetItemSelectionDialog.Title;
				_descriptionText.text = TermDefinition.DungeonTargetItemSelectionDialog.RepairEquipment;
			}
			else
			{
				_titleText.text = TermDefinition.DungeonItemSwapDialog.Title;
				_descriptionText.text = TermDefinition.DungeonItemSwapDialog.Description;
			}
		}

		private void SetContentModels(DungeonItemSelectionContentModel[] value)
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
					// A Mode notification is matched but ignored, so the texts are set only when a
					// model is bound.
					case nameof(DungeonTargetItemSelectionDialogModel.Mode):
						break;
					case nameof(DungeonTargetItemSelectionDialogModel.ContentModels):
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

			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = BrateVo.DotRike.ResourceModel.SoundEffects.SystemCancel;
            var gamePad = this.GetDataBagValue<GamePadController>();
			gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, this.Disposables, () => Close());

            // Each list item reports its DungeonItem, and that item becomes the dialog's result.
            _contentListView.SubscribeResult((DungeonItem x) =>
            {
                Close(x);
            });

            Disposables.Add(new GamePadScroll(gamePad, _scrollRect, (index) =>
            {
                // The index counts only list items that are active in the hierarchy. ElementAt
                // throws if the index reaches past that count.
                var content = _contentListView.Items.Where(x => x.activeInHierarchy).ElementAt(index);
                var viewResult2 = content.GetComponent<WelneLio.UI.Controls.IViewResult<InGame.DungeonItem>>();
                this.Close(viewResult2.Result);
            }));
        }
	}

	public class DungeonTargetItemSelectionDialogModel : BindableBase
	{
		/// <summary>
		/// Mode-specific constructor; it marks no item as equipped.
		/// </summary>
		public DungeonTargetItemSelectionDialogModel(DungeonItemOperationMode mode, IEnumerable<DungeonItem> items)
		{
			Initialize(items, (x) => false);
            Mode = mode;
		}

		/// <summary>
		/// Chains to the equipped-aware constructor with a predicate that is always false, which
		/// gives Normal mode.
		/// </summary>
		public DungeonTargetItemSelectionDialogModel(IEnumerable<DungeonItem> items) : this(items, (x) => false)
		{
		}

		public DungeonTargetItemSelectionDialogModel(IEnumerable<DungeonItem> items, Func<DungeonItem, bool> isEquipped)
		{
			Initialize(items, isEquipped);
			Mode = DungeonItemOperationMode.Normal;
		}

		/// <summary>
		/// ToArray evaluates the sequence here, so isEquipped runs once per item right away, and
		/// later changes to the source are not seen.
		/// </summary>
		private void Initialize(IEnumerable<DungeonItem> items, Func<DungeonItem, bool> isEquipped)
		{
			ContentModels = items.Select(x => new DungeonItemSelectionContentModel(x, isEquipped(x))).ToArray();
		}

		public DungeonItemOperationMode Mode { get; private set; }

		/// <summary>
		/// Private setters and no change notifications: the values are fixed after construction, so
		/// nothing in this model triggers the view's ContentModels handler.
		/// </summary>
		public DungeonItemSelectionContentModel[] ContentModels { get; private set; }
	}
}
