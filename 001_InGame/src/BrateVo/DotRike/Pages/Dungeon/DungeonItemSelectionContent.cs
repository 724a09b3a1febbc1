using System;
using System.Collections.Generic;
using System.Linq;
using InGame;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.UI;
using GeneratedCommon.Data;
using GeneratedCommon.Tasks;
using System.Collections;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{

#if false // the older view of DungeonItemSelectionDialogModel; DungeonItemSelectionDialog.cs holds the one in use
    [DataContextType(typeof(DungeonItemSelectionDialogModel))]
    public class DungeonItemSelectionAndOperationDialog : ResultDialogBase<DungeonItemSelectionDialogResult>,
        IAudioConsumer
    {
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private List<CommonToggle> _tabToggles;
        [SerializeField]
        private Text _itemCountLabelText;
        [SerializeField]
        private Text _itemCountValueText;
        [SerializeField]
        private Text _contentListText;
        [SerializeField]
        private OcScrollRect _scrollRect;
        [SerializeField]
        private ListView _contentListView;
        [SerializeField]
        private CommonButton _sortButton;
        [SerializeField]
        private CommonButton _underfootButton;
        [SerializeField]
        private CommonButton _closeButton;
        [SerializeField]
        private ContentControl _thumbnailControl;
        [SerializeField]
        private Text _itemNameText;
        [SerializeField]
        private Text _comparisonText;
        [SerializeField]
        private Text _itemDescriptionText;
        [SerializeField]
        private List<CommonButton> _operationButtons;

        /// <summary>
        /// The inspector lists must keep this order: tab 0 is items, tab 1 is crystals.
        /// </summary>
        private CommonToggle ItemTab { get { return _tabToggles[0]; } }
        private CommonToggle CrystaTab { get { return _tabToggles[1]; } }
        /// <summary>
        /// Operation buttons are addressed by index 0 to 4, so the inspector list needs at least
        /// five entries in this order.
        /// </summary>
        private CommonButton PutOrTakeButton { get { return _operationButtons[0]; } }
        private CommonButton ThrowOrShoot { get { return _operationButtons[1]; } }
        private CommonButton UseButton { get { return _operationButtons[2]; } }
        private CommonButton ExchangeButton { get { return _operationButtons[3]; } }
        private CommonButton ShuffleButton { get { return _operationButtons[4]; } }

        protected override void StartInternal()
        {
            base.StartInternal();

            ItemTab.Label = TermDefinition.Common.Item;
            CrystaTab.Label = TermDefinition.Common.Crystal;
            _sortButton.Label = TermDefinition.DungeonItemSelectionDialog.SortItems;
            _underfootButton.Label = TermDefinition.DungeonItemSelectionDialog.UnderFoot;
            _itemCountLabelText.text = TermDefinition.HomeItemSelectionDialog.StorageCountOfBaggage;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
        }

        private void SetBindingThis(DungeonItemSelectionDialogModel value)
        {
            var gamepad = this.GetDataBagValue<GamePadController>();
            // Both tabs are set from the model so exactly one of them is on.
            CrystaTab.IsOn = value.IsCrystal;
            ItemTab.IsOn = !value.IsCrystal;

            // Left and Right change the tab in the model, which decides what the list shows.
            gamepad.ToggleChangedButtonDown(GamePadController.ButtonType.Left, ItemTab, DataContextDisposables,
                _ => value.SetIsCrystal(false));
            gamepad.ToggleChangedButtonDown(GamePadController.ButtonType.Right, CrystaTab, DataContextDisposables,
                _ => value.SetIsCrystal(true));
            // Underfoot and close end the dialog with a result that tells the caller what to do
            // next.
            gamepad.ClickButtonDown(GamePadController.ButtonType.Y, _underfootButton, DataContextDisposables,
                () => Close(DungeonItemSelectionDialogResult.CreateShowFoot()), false);
            gamepad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables,
                () => Close(DungeonItemSelectionDialogResult.CreateClose()),false);
            // Sorting keeps the dialog open and changes the model's order in place.
            gamepad.ClickButtonDown(GamePadController.ButtonType.X, _sortButton, DataContextDisposables,
                () => value.SortItems(), false);
            // A click on a row closes with that item; the scroll rect goes along so the caller can
            // restore the position.
            _contentListView.SubscribeResult<DungeonItem>(
                item => Close(DungeonItemSelectionDialogResult.CreateSelectItem(item, value.IsCrystal, _scrollRect)));
            // The gamepad scroll is disposed with the data context, like the button bindings.
            DataContextDisposables.Add(new GamePadScroll(
                this.GetDataBagValue<GamePadController>(), _scrollRect,
                index =>
                {
                    // The index counts only active rows, because pooled rows may be hidden; an
                    // index past the active count throws.
                    var target = _contentListView.Items.Where(x => x.activeInHierarchy).ElementAt(index)
                        .GetComponent<IViewResult<DungeonItem>>();
                    Close(DungeonItemSelectionDialogResult.CreateSelectItem(target.Result, value.IsCrystal, _scrollRect));
                }));
        }
    }
#endif

    [DataContextType(typeof(DungeonCrystalSelectionContentModel))]
    public class DungeonCrystalSelectionContent : CommonButton, IViewResult<DungeonItem>
    {
        [SerializeField]
        private ContentControl _thumbnailControl;
        [SerializeField]
        private Text _itemNameText;
        [SerializeField]
        private Text _itemDescriptionText;

        public DungeonCrystalSelectionContentModel
            ViewModel
        {
            get { return (DungeonCrystalSelectionContentModel) DataContext; }
        }

        public DungeonItem Result { get; private set; }

        private void SetBindingThis(DungeonCrystalSelectionContentModel value)
        {
            // Result is what the list reports on a click, so it must be set before the row is
            // usable.
            Result = value.Item;
            _itemNameText.text = value.Item.DisplayNameWithColor;
            // Crystals always use false for the thumbnail flag.
            _thumbnailControl.DataContext = new Common.Thumbnail.ItemThumbnailContentModel(value.Item, false);
            _itemDescriptionText.text = value.Item.Desc;

        }

        private void SetItemName(string value)
        {
            _itemNameText.text = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
                {
                    if (ViewModel is null) return;

                    SetBindingThis(ViewModel);
                    SetItemName(ViewModel == null ? null : ViewModel.ItemName);
                });

            // Only the name is refreshed live; changes to item, type and colour are ignored.
            SourcePropertyChangedEvent.Subscribe(value =>
                {
                    switch (value.EventArgs.PropertyName)
                    {
                        case "Item":
                        case "ItemType":
                        case "FontColor":
                            break;
                        case "ItemName":
                            SetItemName(ViewModel == null ? null : ViewModel.ItemName);
                            break;
                    }
                });
            // Binds a model that was set before start, since the subscription only sees later
            // changes.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);

                SetItemName(ViewModel == null ? null : ViewModel.ItemName);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }
    }

    /// <summary>
    /// Row model for a crystal; its values are fixed once built.
    /// </summary>
    public class DungeonCrystalSelectionContentModel : DungeonItemSelectionContentModelBase
    {
        public DungeonItem
            Item { get; private set; }

        public string ItemName { get; private set; }

        public DungeonCrystalSelectionContentModel(DungeonItem item)
        {
            Item = item;
            ItemName = item.DisplayNameWithColor;
        }
    }

    [DataContextType(typeof(DungeonItemSelectionContentModel))]
    public class DungeonItemSelectionContent : CommonButton, IViewResult<DungeonItem>
    {
        [SerializeField]
        private ContentControl _thumbnailControl;
        [SerializeField]
        private Text _itemNameText;

        public DungeonItemSelectionContentModel ViewModel
        {
            get { return (DungeonItemSelectionContentModel) DataContext; }
        }

        public DungeonItem Result { get; private set; }

        private void SetBindingThis(DungeonItemSelectionContentModel value)
        {
            Result = value.Item;
            // The equipped flag is passed to the thumbnail so it can mark worn gear.
            _thumbnailControl.DataContext = new Common.Thumbnail.ItemThumbnailContentModel(value.Item, value.IsEquipped);
            // A selected row starts the highlight flash each time it is bound.
            if (value.IsSelected)
            {
                TaskHelper.StartCoroutine(PointOutInternal(gameObject.GetComponent<Button>()));
            }
        }

        private void SetItemName(string value)
        {
            _itemNameText.text = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
                {
                    if (ViewModel is null) return;

                    SetBindingThis(ViewModel);
                    SetItemName(ViewModel == null ? null : ViewModel.ItemName);
                });

            SourcePropertyChangedEvent.Subscribe(value =>
                {
                    switch (value.EventArgs.PropertyName)
                    {
                        case "Item":
                        case "IsEquipped":
                        case "ItemType":
                            break;
                        case "ItemName":
                            SetItemName(ViewModel == null ? null : ViewModel.ItemName);
                            break;
                    }
                });
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);

                SetItemName(ViewModel == null ? null : ViewModel.ItemName);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }

        /// <summary>
        /// After 1 s it highlights, clears after 0.3 s, and highlights again after another 0.3 s;
        /// the final 0.9 s wait does not restore the colours, so the row stays highlighted.
        /// </summary>
        private IEnumerator PointOutInternal(Button button)
        {
            var activeColors = button.colors;
            // Semi-transparent blue at 40% alpha, replacing only the normal state colour.
            activeColors.normalColor = new Color(0.321569f, 0.619608f, 0.886275f, 0.4f);

            // ColorBlock is a struct, so this is an unchanged copy of the original colours.
            var deactiveColors = button.colors;

            yield return TaskHelper.Delay(1, this);
            button.colors = activeColors;
            yield return TaskHelper.Delay(0.3f, this);
            button.colors = deactiveColors;
            yield return TaskHelper.Delay(0.3f, this);
            button.colors = activeColors;
            yield return TaskHelper.Delay(0.9f, this);
        }
    }

    public class DungeonItemSelectionContentModel : DungeonItemSelectionContentModelBase
    {
        public DungeonItem Item { get; private set; }
        public bool IsEquipped { get; private set; }
        public bool IsSelected { get; private set; }
        public string ItemName { get; private set; }

        /// <summary>
        /// Rows built this way are never pre-selected.
        /// </summary>
        public DungeonItemSelectionContentModel(DungeonItem item, bool isEquipped) : this(item, isEquipped, false)
        {

        }

        public DungeonItemSelectionContentModel(DungeonItem item, bool isEquipped, bool isSelected)
        {
            Item = item;
            IsEquipped = isEquipped;
            ItemName = item.DisplayNameWithColor;
            IsSelected = isSelected;
        }
    }

    /// <summary>
    /// Shared base type for the item and crystal row models.
    /// </summary>
    public class DungeonItemSelectionContentModelBase : BindableBase
    {
    }
}
