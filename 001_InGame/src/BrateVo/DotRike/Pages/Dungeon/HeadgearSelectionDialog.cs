/*
 * Shows a dialog that lists a character's headgear items and lets the player equip or remove one.
 * On start it binds to its HeadgearSelectionDialogModel: it refreshes the list whenever the data
 * context or its ContentModels property changes, and routes both list clicks and gamepad selection
 * into ItemSelectedIterator. That coroutine either asks to remove an item that is already equipped
 * or opens a detail dialog to equip it. In either case the model is updated and the dialog closes
 * only when the player confirms. The B button closes the dialog without changes.
 */
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.ResourceModel;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(HeadgearSelectionDialogModel))]
	public class HeadgearSelectionDialog : DialogBase, IDataContextType, IDialogUser, IComposite, IAudioConsumer
	{
        [SerializeField]
		Text _titleText;
		[SerializeField]
		ScrollRect _scrollRect;
		[SerializeField]
		ListView _contentListView;
		[SerializeField]
		Text _contentListText;
		[SerializeField]
		CommonButton _closeButton;

        Type IDataContextType.DataContextType { get { return typeof(HeadgearSelectionDialogModel); } }
        public new HeadgearSelectionDialogModel ViewModel { get { return (HeadgearSelectionDialogModel)this.DataContext; } }
	
		void SetBindingThis(HeadgearSelectionDialogModel value)
        {
            // Subscriptions go into DataContextDisposables, so they belong to the current data
            // context rather than to the dialog's lifetime. Each click starts the selection
            // coroutine without waiting for it.
            DataContextDisposables.Add(this._contentListView.ItemClicked.Subscribe<HeadgearSelectionContentModel>(x => TaskHelper.StartCoroutine(this.ItemSelectedIterator(value, x.Item)).FireAndForget()));

            this.DataContextDisposables.Add(new GamePadScroll(
                this.GetDataBagValue<GamePadController>(),
                this._scrollRect,
                (index) =>
                {
                    // The gamepad scroller reports only a row index, so the item is read back from
                    // the list's ItemsSource at that position and cast to the content model type.
                    var item = (HeadgearSelectionContentModel)this._contentListView.ItemsSource[index];
                    TaskHelper.StartCoroutine(this.ItemSelectedIterator(value, item.Item)).FireAndForget();
                }));
        }

		void SetContentModels(HeadgearSelectionContentModel[] value)
		{
			// When the array has no entries the list text shows the no-items message; otherwise
			// the text is cleared so only the rows are visible.
			this._contentListText.text = (value.EmptyIfNull().Any() == false) ? TermDefinition.Common.NoItemsFoundMessage : string.Empty;
			this._contentListView.DataContext = value;
		}
	
		void OnStart()
        {
   			this.DataContextChanged.Subscribe((dc) =>
			{
				// A cleared data context returns early, so the previous list stays on screen and
				// no new bindings are made.
				if(this.ViewModel == null)
				{
					return;
				}

                SetBindingThis(this.ViewModel);
				SetContentModels(this.ViewModel == null ? default(HeadgearSelectionContentModel[]) : this.ViewModel.ContentModels);
            });
   			this.SourcePropertyChangedEvent.Subscribe((value) =>
            {
                switch(value.EventArgs.PropertyName)
				{
					// ContentModels is the only property watched here; the model reassigns it in
					// Invalidate after every equip or removal.
					case "ContentModels":
						SetContentModels(this.ViewModel == null ? default(HeadgearSelectionContentModel[]) : this.ViewModel.ContentModels);
						return;
                }
            });
			
			// This covers a model that is already set when OnStart runs, so the list is filled
			// without waiting for a change event.
			var viewModel = this.ViewModel;
			if (viewModel != null)
			{
                SetBindingThis(viewModel);
				SetContentModels(this.ViewModel == null ? default(HeadgearSelectionContentModel[]) : this.ViewModel.ContentModels);
			}
        }

		protected override void StartInternal()
		{
			base.StartInternal();
			
			this.OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            this._titleText.text = TermDefinition.Common.Headgear;
            _closeButton.Label = TermDefinition.Common.Close;
            this._closeButton.Sound = SoundEffects.SystemCancel;

            // The B button acts as a click on the close button and closes the dialog; the binding
            // is held in Disposables for the dialog's lifetime.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, this._closeButton, this.Disposables, () => this.Close());
		}

        IEnumerator ItemSelectedIterator(HeadgearSelectionDialogModel model, ItemMaster item)
        {
            // For an equipped item, an OK/Cancel confirmation is shown; a true result means OK,
            // which removes the headgear and closes the dialog.
            if (model.IsEquipped(item))
            {
                var t = this.GetDialogGroup().ShowAsync(string.Format(TermDefinition.HeadgearSelectionDialog.ConfirmRemoveFormat, item.GetDisplayName()), CommonDialogMode.OkCancel);
                yield return t;
                if (t.Result)
                {
                    model.RemoveHeadgear();
                    this.Close();
                }
                // This ends the coroutine so the removal path never falls through to the equip
                // detail dialog.
                yield break;
            }

            // For other items, a detail dialog is built for this item and the selected character.
            // A true result equips the item and closes; false leaves this list open.
            var headgearDetailDialogModel = this.GetDataBagValue<DialogModelFactory>().CreateHeadgearDetail(item, model.SelectedCharacterMasterId);
            var dialogTask = this.GetDialogGroup().ShowAsync<bool>(headgearDetailDialogModel);
            yield return dialogTask;
            if (dialogTask.Result)
            {
                model.EquipHeadgear(item);
                this.Close();
            }
        }
    }
}
