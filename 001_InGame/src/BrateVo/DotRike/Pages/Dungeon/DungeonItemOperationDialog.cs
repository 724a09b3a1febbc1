/*
 * Shows one dungeon item with buttons for what can be done to it and closes with the chosen
 * DungeonItemOperationResultType. SetBindingThis runs at start and on each data context change. It
 * picks which buttons are visible from the model's mode and flags, sets the title, description,
 * thumbnail and use label, and binds the gamepad keys for that model. StartInternal sets the
 * labels and the close sound, which do not depend on the model.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// Shows one item and closes with what the player chose to do with it.
    /// </summary>
    [DataContextType(typeof(DungeonItemOperationDialogModel))]
    public class DungeonItemOperationDialog : ResultDialogBase<DungeonItemOperationResultType>, IDataContextType, IAudioConsumer
    {
        /// <summary>
        /// These references are set in the inspector; default! only quiets the null check, so each
        /// must be assigned there.
        /// </summary>
        [SerializeField] private Text _titleText = default!;
        [SerializeField] private ContentControl _thumbnailControl = default!;
        [SerializeField] private Text _descriptionText = default!;
        [SerializeField] private CommonButton _useButton = default!;
        [SerializeField] private CommonButton _throwButton = default!;
        [SerializeField] private CommonButton _putButton = default!;
        [SerializeField] private CommonButton _takeButton = default!;
        [SerializeField] private CommonButton _swapButton = default!;
        [SerializeField] private CommonButton _decideButton = default!;
        [SerializeField] private CommonButton _closeButton = default!;

        Type IDataContextType.DataContextType => typeof(DungeonItemOperationDialogModel);

        public DungeonItemOperationDialogModel ViewModel => (DungeonItemOperationDialogModel)DataContext;

        /// <summary>
        /// The Normal mode offers the handling buttons that fit the item and where it lies; the
        /// other modes offer only Decide.
        /// </summary>
        private void SetBindingThis(DungeonItemOperationDialogModel value)
        {
            var isNormal = value.Mode == DungeonItemOperationMode.Normal;
            _useButton.gameObject.SetActive(isNormal);
            _throwButton.gameObject.SetActive(isNormal);
            // Put and swap depend on the cell underfoot: CanPut needs it empty and CanSwap needs
            // an item there. Neither shows for an item taken from the floor.
            _putButton.gameObject.SetActive(isNormal && value.CanPut);
            _swapButton.gameObject.SetActive(isNormal && value.CanSwap);
            // Take needs no isNormal check because the model's CanTake is already true only in the
            // Normal mode, for an item that is not from the bag.
            _takeButton.gameObject.SetActive(value.CanTake);
            _decideButton.gameObject.SetActive(!isNormal);

            _titleText.text = value.ItemName;
            _descriptionText.text = value.Description;
            // The thumbnail gets a new model on each binding, carrying the item and its equipped
            // flag.
            _thumbnailControl.DataContext = new Common.Thumbnail.ItemThumbnailContentModel(value.Item, value.IsEquipped);
            // Equipment is worn or taken off through the use button.
            if (value.CanEquip)
            {
                // Example: a worn sword shows the remove label and an unworn one the equip label;
                // an item that cannot be equipped shows Use.
                _useButton.Label = value.IsEquipped ? TermDefinition.Common.RemoveEquipment : TermDefinition.Common.Equipment;
            }
            else
            {
                _useButton.Label = TermDefinition.Common.Use;
            }

            // The bindings are tied to DataContextDisposables, the same lifetime as the bound
            // model.
            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(GamePadController.ButtonType.A, _useButton, DataContextDisposables, () => Close(DungeonItemOperationResultType.Use));
            gamePad.ClickButtonDown(GamePadController.ButtonType.X, _throwButton, DataContextDisposables, () => Close(DungeonItemOperationResultType.Throw));
            // Put, take and swap share Y; the visibility rules above show only one of them for a
            // given item and cell state.
            gamePad.ClickButtonDown(GamePadController.ButtonType.Y, _putButton, DataContextDisposables, () => Close(DungeonItemOperationResultType.Put));
            gamePad.ClickButtonDown(GamePadController.ButtonType.Y, _takeButton, DataContextDisposables, () => Close(DungeonItemOperationResultType.Take));
            gamePad.ClickButtonDown(GamePadController.ButtonType.Y, _swapButton, DataContextDisposables, () => Close(DungeonItemOperationResultType.Swap));
            // Use and Decide share A; only Use is visible in the Normal mode, and only Decide in
            // the other modes.
            gamePad.ClickButtonDown(GamePadController.ButtonType.A, _decideButton, DataContextDisposables, () => Close(DungeonItemOperationResultType.Decide));
            // B closes with the Close result in every mode.
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables, () => Close(DungeonItemOperationResultType.Close));
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
            });

            // A model that was already set before start is bound here directly.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            // The use button's label is not set here, because SetBindingThis chooses it for each
            // item.
            _throwButton.Label = TermDefinition.Common.Throw;
            _putButton.Label = TermDefinition.Common.Put;
            _takeButton.Label = TermDefinition.Common.Take;
            _swapButton.Label = TermDefinition.Common.Swap;
            _decideButton.Label = TermDefinition.Common.Decide;
            _closeButton.Label = TermDefinition.Common.Close;
            // Only the close button gets the cancel sound.
            _closeButton.Sound = SoundEffects.SystemCancel;
        }
    }
}
