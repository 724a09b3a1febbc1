/*
 * Offers the actions for one selected item and returns the choice as a
 * HomeItemOperationResultType. The actions are sell, move between baggage and storehouse, equip or
 * remove, and close. On each new view model, SetBindingThis fills the thumbnail, title, curse
 * icon, description and comparison text, and maps gamepad Y, RB, X and B to the four buttons.
 * SetIsEquipped and SetSelectionType relabel the equip and move buttons. Selling first checks
 * whether the item's master forbids sale, and in that case it shows a notice instead of closing.
 */
using GeneratedCommon;
using GeneratedCommon.Tasks;

using WelneLio;
using WelneLio.UI.Controls;

using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using TaskNavigation.Navigatables.Dialogs;

using UniRx;

using UnityEngine;
using UnityEngine.UI;



namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(HomeItemOperationDialogModel))]
    public class HomeItemOperationDialog : ResultDialogBase<HomeItemOperationResultType>, IDataContextType, IDialogUser
    {
        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Image _cursedIconImage;

        [SerializeField]
        private ContentControl _thumbnailControl;
        
        [SerializeField]
        private Text _comparisonText;
        
        [SerializeField]
        private Text _descriptionText;

        /// <summary>
        /// The list is indexed by the accessors below as sell, move, equip, so it needs at least
        /// three entries.
        /// </summary>
        [SerializeField]
        private List<CommonButton> _operationButtons = null;

        [SerializeField]
        private CommonButton _closeButton = null;

        Type IDataContextType.DataContextType => typeof(HomeItemOperationDialogModel);

        public HomeItemOperationDialogModel ViewModel => (HomeItemOperationDialogModel)DataContext;

        private void SetBindingThis(HomeItemOperationDialogModel value)
        {
            // Sell and move are always shown; the equip button appears only when the view model
            // allows equipping.
            SellButton.gameObject.SetActive(true);
            MoveButton.gameObject.SetActive(true);
            EquipButton.gameObject.SetActive(value.CanEquip);

            var item = value.Item;

            _thumbnailControl.DataContext = new Common.Thumbnail.ItemThumbnailContentModel(item, value.IsEquipped);
            _titleText.text = item.GetDisplayName();
            _cursedIconImage.gameObject.SetActive(item.IsCursed);
            _descriptionText.text = item.ItemMaster.Description;
            _comparisonText.text = value.ComparisonText;

            var gamePadController = this.GetDataBagValue<GamePadController>();
            // These handlers go into DataContextDisposables, so they are tied to the current view
            // model. Y runs the sale check as a coroutine instead of closing directly.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, SellButton, DataContextDisposables, () => ConfirmSellIterator(item).StartCoroutine().FireAndForget());
            gamePadController.ClickButtonDown(GamePadController.ButtonType.RB, MoveButton, DataContextDisposables, () => Close(HomeItemOperationResultType.Move));
            gamePadController.ClickButtonDown(GamePadController.ButtonType.X, EquipButton, DataContextDisposables, () => Close(HomeItemOperationResultType.Equip));
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables, () => Close(HomeItemOperationResultType.Close));
        }

        private void SetIsEquipped(bool value)
        {
            // An equipped item gets the remove label, and any other item gets the equip label.
            EquipButton.Label = value ? TermDefinition.Common.RemoveEquipment : TermDefinition.Common.Equipment;
        }

        private void SetSelectionType(ItemStorageType value)
        {
            // Storehouse items offer a move to baggage, and baggage items a move to the
            // storehouse; any other value leaves the label as it was.
            switch (value)
            {
                case ItemStorageType.Storehouse:
                    MoveButton.Label = TermDefinition.HomeItemSelectionDialog.MoveToBaggage;
                    break;

                case ItemStorageType.Baggage:
                    MoveButton.Label = TermDefinition.HomeItemSelectionDialog.MoveToStorehouse;
                    break;
            }
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel is null)
                {
                    return;
                }

                SetBindingThis(ViewModel);

                SetIsEquipped(ViewModel is not null && ViewModel.IsEquipped);
                SetSelectionType(ViewModel is null ? default : ViewModel.SelectionType);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                // Item and CanEquip changes are ignored here; they are read only when a whole view
                // model is bound.
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(HomeItemOperationDialogModel.Item):
                    case nameof(HomeItemOperationDialogModel.CanEquip):
                        break;

                    case nameof(HomeItemOperationDialogModel.IsEquipped):
                        SetIsEquipped(ViewModel is not null && ViewModel.IsEquipped);
                        break;

                    case nameof(HomeItemOperationDialogModel.SelectionType):
                        SetSelectionType(ViewModel is null ? default : ViewModel.SelectionType);
                        break;
                }
            });

            // Binds a view model assigned before Start.
            if (ViewModel is not null)
            {
                SetBindingThis(ViewModel);

                SetIsEquipped(ViewModel is not null && ViewModel.IsEquipped);
                SetSelectionType(ViewModel is null ? default : ViewModel.SelectionType);
            }
        }

        CommonButton SellButton => _operationButtons[0];
        CommonButton MoveButton => _operationButtons[1];
        CommonButton EquipButton => _operationButtons[2];

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();

            // The close and sell labels are fixed here; the move and equip labels depend on the
            // view model.
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            SellButton.Label = TermDefinition.Common.Sell;
        }

        private IEnumerator ConfirmSellIterator(Item item)
        {
            // A sale-disabled item shows an OK notice built from CannotSellFormat and the master's
            // Name, then ends without closing, so the player stays in this dialog.
            if (item.ItemMaster.IsDisableSale)
            {
                yield return this.GetDialogGroup().ShowAsync(string.Format(TermDefinition.HomeItemOperationDialog.CannotSellFormat, item.ItemMaster.Name), CommonDialogMode.Ok);
                yield break;
            }

            // Otherwise the dialog closes with Sell and performs no sale itself.
            Close(HomeItemOperationResultType.Sell);
        }
    }
}
