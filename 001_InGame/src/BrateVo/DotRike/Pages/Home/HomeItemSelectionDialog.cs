/*
 * A home-screen dialog that lists the items in either baggage or the storehouse and lets the
 * player sort, select, sell, move and equip them or buy more storehouse space. StartInternal sets
 * fixed labels and calls OnStart, which binds to the HomeItemSelectionDialogModel now and again
 * whenever the data context changes, then pushes each model property into a Set* method that
 * refreshes one part of the view. User actions go through SetBindingThis to the model or to
 * coroutines that open confirmation dialogs and await their results. Most successful actions end
 * by resetting the select-all toggle and, where items change, calling Invalidate on the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.Common;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    /// <summary>
    /// The attribute and the explicit DataContextType property report the same model type, so both
    /// must change together.
    /// </summary>
    [DataContextType(typeof(HomeItemSelectionDialogModel))]
    public class HomeItemSelectionDialog
        : DialogBase
            , IDataContextType
            , IDialogUser
            , IComposite
            , IAudioConsumer
            , IDramaConsumer

    {
        Type IDataContextType.DataContextType => typeof(HomeItemSelectionDialogModel);

        /// <summary>
        /// A direct cast, so a null data context gives null, while a data context of any other type
        /// throws.
        /// </summary>
        public HomeItemSelectionDialogModel ViewModel => (HomeItemSelectionDialogModel)DataContext;

        [SerializeField] 
        Text _titleText;
        [SerializeField] 
        List<CommonToggle> _tabToggles;
        [SerializeField]
        CommonButton _extensionButton;
        [SerializeField]
        Toggle _selectAllToggle;
        [SerializeField]
        Text _selectAllToggleNameText;
        [SerializeField]
        Text _priceLabelText;
        [SerializeField]
        Text _contentListText;
        [SerializeField]
        VirtualizingGridListView _contentListView;
        [SerializeField]
        ScrollRect _scrollRect;
        [SerializeField]
        List<CommonButton> _itemButtons;
        [SerializeField]
        CommonButton _closeButton;

        /// <summary>
        /// Puts the storage name on the first line and the count on a second line in smaller rich
        /// text, e.g. the baggage name followed by a line with "(" + Format() + ")" at size 24.
        /// </summary>
        private const string TabLabelFormat = "{0}\n<size=24>({1})</size>";

        /// <summary>
        /// Every subscription here is added to DataContextDisposables, and this method runs again
        /// for each new model, so the handlers always act on the model passed in rather than on
        /// ViewModel.
        /// </summary>
        private void SetBindingThis(HomeItemSelectionDialogModel value)
        {
            var gamePadController = this.GetDataBagValue<GamePadController>();
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton,
                DataContextDisposables, () => Close());

            // Unity's Toggle raises onValueChanged when code changes isOn, so the resets elsewhere
            // (isOn = false) also reach SetContentToggle(false) and play the select sound when the
            // toggle was on.
            DataContextDisposables.Add(
                _selectAllToggle.onValueChanged.AsObservable()
                    .Subscribe(isOn =>
                    {
                        AudioConsumerExtensions.Play(this, SoundEffects.SystemSelect);
                        value.SetContentToggle(isOn);
                    })
                );

            gamePadController.ClickButtonDown(GamePadController.ButtonType.X, SortButton,
                DataContextDisposables, () =>
                {
                    value.SortItems();
                    // Sorting reorders the list, so the select-all toggle is turned off instead of
                    // being left on for a new order.
                    _selectAllToggle.isOn = false;
                });

            gamePadController.ClickButtonDown(GamePadController.ButtonType.LB, _extensionButton,
                DataContextDisposables,
                () => TaskHelper.StartCoroutine(ConfirmExtensionStorehouseIterator(value)).FireAndForget());

            gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, SellButton,
                DataContextDisposables, () => TaskHelper.StartCoroutine(ConfirmSellIterator(value, value.GetSelectedItems())).FireAndForget());

            gamePadController.ClickButtonDown(GamePadController.ButtonType.RB, MoveButton,
                DataContextDisposables, () => TaskHelper.StartCoroutine(MoveItemIterator(value, value.GetSelectedItemIds())).FireAndForget());

            // ItemsSource comes from the array set in SetContentModels, so each clicked item is a
            // HomeItemSelectionContentModel.
            DataContextDisposables.Add(
                _contentListView.ItemClicked.Subscribe(x =>
                {
                    var itemView = (HomeItemSelectionContentModel)x.EventArgs.Item;
                    TaskHelper.StartCoroutine(ShowHomeItemOperationDialogIterator(value, itemView)).FireAndForget();
                })
            );

            // Scrolling by gamepad reports a list index, which is resolved against the same
            // ItemsSource and opens the same operation dialog as a click.
            DataContextDisposables.Add(new GamePadScroll(this.GetDataBagValue<GamePadController>(), _scrollRect, index =>
            {
                var view = (HomeItemSelectionContentModel)_contentListView.ItemsSource[index];
                TaskHelper.StartCoroutine(ShowHomeItemOperationDialogIterator(value, view)).FireAndForget();
            }));

            // The starting tab is set before the tab handlers below are registered, and any type
            // other than Baggage selects the storehouse tab.
            switch (value.SelectionType)
            {
                case ItemStorageType.Baggage:
                    BaggageTab.IsOn = true;
                    break;
                case ItemStorageType.Storehouse:
                default:
                    StorehouseTab.IsOn = true;
                    break;
            }

            // Only the toggle being turned on switches tabs, so the change event from the other
            // tab going off does not call ChangeTab twice.
            gamePadController.ToggleChangedButtonDown(GamePadController.ButtonType.Left, BaggageTab,
                DataContextDisposables,
                isOn =>
                {
                    if (isOn)
                    {
                        ChangeTab(value, ItemStorageType.Baggage);
                    }
                });

            gamePadController.ToggleChangedButtonDown(GamePadController.ButtonType.Right, StorehouseTab,
                DataContextDisposables,
                isOn =>
                {
                    if (isOn)
                    {
                        ChangeTab(value, ItemStorageType.Storehouse);
                    }
                });

            this.GetDataBagValue<HelpManager>().PlayHelpAsync(2002).FireAndForget();
        }
        /// <summary>
        /// The extension button shows only on the storehouse tab, and the move button is labelled
        /// with the other storage, the one items would move to.
        /// </summary>
        private void SetSelectionType(ItemStorageType value)
        {
            _extensionButton.gameObject.SetActive(value == ItemStorageType.Storehouse);

            switch (value)
            {
                case ItemStorageType.Baggage:
                    {
                        MoveButton.Label = TermDefinition.HomeItemSelectionDialog.MoveToStorehouse;
                        break;
                    }
                case ItemStorageType.Storehouse:
                    {
                        MoveButton.Label = TermDefinition.HomeItemSelectionDialog.MoveToBaggage;
                        break;
                    }
            }
        }
        /// <summary>
        /// Called with null when there is no model; Fraction.Format builds the count text shown in
        /// the tab label.
        /// </summary>
        private void SetBaggageItemCount(Fraction<int> value)
        {
            BaggageTab.Label = string.Format(TabLabelFormat, TermDefinition.HomeItemSelectionDialog.BaggageTab, value.Format());
        }
        private void SetStorehouseItemCount(Fraction<int> value)
        {
            StorehouseTab.Label = string.Format(TabLabelFormat, TermDefinition.HomeItemSelectionDialog.StorehouseTab, value.Format());
        }
        /// <summary>
        /// A null or empty array shows the no-items message; otherwise the message is cleared.
        /// verticalNormalizedPosition 1 scrolls the list back to its top for each new content set.
        /// </summary>
        private void SetContentModels(HomeItemSelectionContentModel[] value)
        {
            _contentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.Common.NoItemsFoundMessage;
            _contentListView.DataContext = value;
            _scrollRect.verticalNormalizedPosition = 1.0f;
        }
        /// <summary>
        /// Sell and move need at least one selected item; a count of 0 disables both, matching
        /// their state set in AwakeInternal.
        /// </summary>
        private void SetSelectedCount(int value)
        {
            SellButton.Interactable   = value > 0;
            MoveButton.Interactable = value > 0;
        }
        /// <summary>
        /// Handles both a model that arrives later, via DataContextChanged, and one already present
        /// when the dialog starts.
        /// </summary>
        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);

                SetSelectionType(ViewModel == null ? ItemStorageType.Baggage : ViewModel.SelectionType);
                SetBaggageItemCount(ViewModel == null ? null : ViewModel.BaggageItemCount);
                SetStorehouseItemCount(ViewModel == null ? null : ViewModel.StorehouseItemCount);
                SetContentModels(ViewModel == null ? null : ViewModel.ContentModels);
                SetSelectedCount(ViewModel == null ? 0 : ViewModel.SelectedCount);
            });
            // Each changed model property refreshes only its own part of the view; names not
            // listed here are ignored.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case string s when s == nameof(HomeItemSelectionDialogModel.SelectionType):
                    {
                        SetSelectionType(ViewModel == null ? ItemStorageType.Baggage : ViewModel.SelectionType);
                        break;
                    }
                    case string s when s == nameof(HomeItemSelectionDialogModel.BaggageItemCount):
                    {
                        SetBaggageItemCount(ViewModel == null ? null : ViewModel.BaggageItemCount);
                        break;
                    }
                    case string s when s == nameof(HomeItemSelectionDialogModel.StorehouseItemCount):
                    {
                        SetStorehouseItemCount(ViewModel == null ? null : ViewModel.StorehouseItemCount);
                        break;
                    }
                    case string s when s == nameof(HomeItemSelectionDialogModel.ContentModels):
                    {
                        SetContentModels(ViewModel == null ? null : ViewModel.ContentModels);
                        break;
                    }
                    case string s when s == nameof(HomeItemSelectionDialogModel.SelectedCount):
                    {
                        SetSelectedCount(ViewModel == null ? 0 : ViewModel.SelectedCount);
                        break;
                    }
                }
            });

            // DataContextChanged only reports later changes, so an existing model is bound here
            // directly.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);

                SetSelectionType(ViewModel == null ? ItemStorageType.Baggage : ViewModel.SelectionType);
                SetBaggageItemCount(ViewModel == null ? null : ViewModel.BaggageItemCount);
                SetStorehouseItemCount(ViewModel == null ? null : ViewModel.StorehouseItemCount);
                SetContentModels(ViewModel == null ? null : ViewModel.ContentModels);
                SetSelectedCount(ViewModel == null ? 0 : ViewModel.SelectedCount);
            }
        }
        /// <summary>
        /// These accessors depend on the order of the serialized lists: tabs are baggage then
        /// storehouse, buttons are sell, move, then sort.
        /// </summary>
        private CommonToggle BaggageTab => _tabToggles[0];
        private CommonToggle StorehouseTab => _tabToggles[1];
        private CommonButton SellButton => _itemButtons[0];
        private CommonButton MoveButton => _itemButtons[1];
        private CommonButton SortButton => _itemButtons[2];
        protected override void StartInternal()
        {
            base.StartInternal();

            // The plain tab labels come first, so the count labels that OnStart's setters write
            // when a model is already set replace them.
            BaggageTab.Label = TermDefinition.HomeItemSelectionDialog.BaggageTab;
            StorehouseTab.Label = TermDefinition.HomeItemSelectionDialog.StorehouseTab;
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _titleText.text = TermDefinition.HomeItemSelectionDialog.Title;
            _selectAllToggleNameText.text = TermDefinition.HomeItemSelectionDialog.AllSelect;
            _priceLabelText.text = TermDefinition.HomeItemSelectionDialog.ListHeader;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            SortButton.Label = TermDefinition.HomeItemSelectionDialog.Sort;
            SellButton.Label = TermDefinition.Common.Sell;
        }
        /// <summary>
        /// Both item buttons start disabled until SetSelectedCount reports a selection.
        /// </summary>
        protected override void AwakeInternal()
        {
            base.AwakeInternal();

            SellButton.Interactable = false;
            MoveButton.Interactable = false;
        }
        /// <summary>
        /// The model changes storage first; then the select-all toggle is turned off so it does not
        /// carry over to the other tab's items.
        /// </summary>
        private void ChangeTab(HomeItemSelectionDialogModel model, ItemStorageType type)
        {
            model.ChangeSelectionType(type);
            _selectAllToggle.isOn = false;
        }
        /// <summary>
        /// Only a successful purchase resets the selection and invalidates the model, which makes
        /// it reload counts and contents.
        /// </summary>
        private IEnumerator ConfirmExtensionStorehouseIterator(HomeItemSelectionDialogModel value)
        {
            var t = ExtensionStorehouseAsync(value.ItemModel, this);
            yield return t;
            if (t.Result)
            {
                _selectAllToggle.isOn = false;
                value.Invalidate();
            }
        }
        /// <summary>
        /// Wraps the iterator as a Task whose result is the value passed to the callback, so other
        /// callers can await a move that may prompt for a storehouse extension.
        /// </summary>
        public static Task<bool> MoveItemToStorehouseAsync(ItemModel itemModel, IDialogUser dialogUser, params int[] ids)
        {
            return TaskHelper.StartCoroutine<bool>(c => MoveItemToStorehouseIterator(c, itemModel, dialogUser, ids));
        }
        /// <summary>
        /// Each path calls setResult once: true for a first move that succeeds, false if the user
        /// declines or the purchase fails, otherwise the result of a single retry after the
        /// purchase.
        /// </summary>
        private static IEnumerator MoveItemToStorehouseIterator(Action<bool> setResult, ItemModel itemModel, IDialogUser dialogUser, params int[] ids)
        {
            var result = itemModel.MoveToStorehouse(ids);
            if (result)
            {
                setResult(true);
                yield break;
            }

            // Labels the two choices of the yes/no dialog as close and expand; a true result leads
            // to the purchase.
            var buttons = new[] { TermDefinition.Common.Close, TermDefinition.HomeItemSelectionDialog.ExpandStorehouse };
            var task = dialogUser.GetDialogGroup().ShowAsync(TermDefinition.HomeItemSelectionDialog.ConfirmStorehouseExtension, CommonDialogMode.YesNo, buttons: buttons);
            yield return task;
            if (task.Result)
            {
                var purchaseTask = ExtensionStorehouseAsync(itemModel, dialogUser);
                yield return purchaseTask;
                if (purchaseTask.Result)
                {
                    result = itemModel.MoveToStorehouse(ids);
                    setResult(result);
                }
                else
                {
                    setResult(false);
                }
            }
            else
            {
                setResult(false);
            }
        }
        /// <summary>
        /// Offers a purchase only when extending is allowed and a product is defined; otherwise it
        /// shows the capacity-maximum message and resolves to false once that dialog succeeds.
        /// </summary>
        private static Task<bool> ExtensionStorehouseAsync(ItemModel itemModel, IDialogUser dialogUser)
        {
            var extendStorehouseCapacityProductMaster = itemModel.ExtendStorehouseCapacityProductMaster;
            if (itemModel.CanExtendStorehouse && extendStorehouseCapacityProductMaster != null)
            {
                var model = dialogUser.GetDataBagValue<DialogModelFactory>().CreatePurchase(
                    extendStorehouseCapacityProductMaster,

                    TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat,
                    TermDefinition.PurchaseDialog.CompletedPurchaseExpandMessageFormat);
                return dialogUser.GetDialogGroup().ShowAsync<bool>(model);
            }
            else

            {
                return dialogUser.GetDialogGroup().ShowAsync(TermDefinition.ExtendStorehouseCapacityDialog.StorehouseCapacityMaxErrorMessage).OnSuccess(() => false);
            }
        }
        /// <summary>
        /// If any chosen item cannot be sold, only those items are shown in a separate dialog and
        /// nothing is sold, even if other items could be.
        /// </summary>
        private IEnumerator ConfirmSellIterator(HomeItemSelectionDialogModel value, Item[] items)
        {
            var disableSaleItems = items.Where(x => x.ItemMaster.IsDisableSale).ToArray();
            if (disableSaleItems.Length != 0)
            {
                var model2 = this.GetDataBagValue<DialogModelFactory>().CreateHomeFeedItemSelling(disableSaleItems);
                yield return this.GetDialogGroup().ShowAsync(model2);
            }
            else
            {
                var model = this.GetDataBagValue<DialogModelFactory>().CreateHomeItemSelling(items);
                var t = this.GetDialogGroup().ShowAsync<bool>(model);
                yield return t;
                // A confirmed sale resets the selection, plays the checkout sound and sells by
                // item ids.
                if (t.Result)
                {
                    _selectAllToggle.isOn = false;
                    this.Play(SoundEffects.EffectMoneyCheckOut);
                    value.SellItem(items.Select(x => x.Id).ToArray());
                }
            }
        }
        /// <summary>
        /// Moves in the direction of the current tab; a failure on either path stops before
        /// Invalidate, the sound and the toggle reset.
        /// </summary>
        private IEnumerator MoveItemIterator(HomeItemSelectionDialogModel value, params int[] ids)
        {
            if (value.SelectionType == ItemStorageType.Baggage)
            {
                // May open the extension dialogs, so this waits for the final result rather than
                // reading the model directly.
                var moveItemTask = MoveItemToStorehouseAsync(value.ItemModel, this, ids);
                yield return moveItemTask;
                if (moveItemTask.Result == false)
                {
                    yield break;
                }
            }
            else
            {
                // Moving to baggage uses the model's selected character; a false result shows the
                // cannot-move message.
                if (value.ItemModel.MoveToBaggage(value.SelectedCharacterMasterId, ids) == false)
                {
                    yield return this.GetDialogGroup().ShowAsync(TermDefinition.Common.CanNotMoveItem);
                    yield break;
                }
            }
            value.Invalidate();
            this.Play(SoundEffects.SystemMoveItem);
            _selectAllToggle.isOn = false;
        }

        /// <summary>
        /// Opens the per-item dialog and carries out the chosen action with the same iterators the
        /// buttons use, so a single item passes through the same checks as a selection.
        /// </summary>
        private IEnumerator ShowHomeItemOperationDialogIterator(HomeItemSelectionDialogModel model, HomeItemSelectionContentModel contentModel)
        {
            var item = contentModel.Item;
            // Equipping is offered only on the baggage tab and only for item types that can be
            // equipped.
            var isEquipable = model.SelectionType == ItemStorageType.Baggage && item.ItemMaster.Type.CanEquip();
            var viewModel = this.GetDataBagValue<DialogModelFactory>().CreateHomeItemOperation(item, isEquipable, contentModel.IsEquipped, model.SelectionType);
            var task = this.GetDialogGroup().ShowAsync<HomeItemOperationResultType>(viewModel);
            yield return task;

            switch (task.Result)
            {
                case HomeItemOperationResultType.Sell:
                    {
                        yield return this.ConfirmSellIterator(model, new [] { item });
                        break;
                    }
                case HomeItemOperationResultType.Move:
                    {
                        yield return this.MoveItemIterator(model, new [] { item.Id});
                        break;
                    }
                case HomeItemOperationResultType.Equip:
                    {
                        // Cursed items are refused with a message and the model is not asked to
                        // equip them.
                        if (item.IsCursed)
                        {
                            yield return this.GetDialogGroup().ShowAsync(TermDefinition.HomePage.CursedItemsCanNotBeEquipped);
                            break;
                        }

                        this.Play(SoundEffects.PlayerEquipment);
                        model.Equip(item);
                        break;
                    }
                // Any other result, such as closing the dialog, does nothing.
                default:
                    {
                        break;
                    }
            }
        }
    }

}
