/*
 * Runs the last confirmation before entering a dungeon and closes with a DungeonSelectionResult
 * that tells the home view what to do next. It shows the chosen character with equipment, the
 * baggage items, and a count against the carry limit. OnStart pushes each view model property into
 * its widget on binding and on every property change, while SetBindingThis wires pad buttons, list
 * clicks and pad scrolling to the current model. Item clicks open an operation dialog that can
 * equip, sell or move the item; the model then refreshes and its change events update the screen.
 * Confirming checks baggage against capacity and may offer to empty it into the storehouse, then
 * either asks about a checkpoint or closes with GoForward.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TaskNavigation.Navigatables.Dialogs;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using GeneratedCommon;
using ItemMaster = BrateVo.DotRike.ItemMaster;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(DungeonConfirmationDialogModel))]
    public class DungeonConfirmationDialog : ResultDialogBase<HomeViewBase.DungeonSelectionResult>, IDataContextType, IDialogUser
    {
        [SerializeField]
        private Text _titleText = null;
        [SerializeField]
        private Text _characterHeaderText = null;
        [SerializeField]
        private CommonButton _changeCharacterButton = null;
        [SerializeField]
        private Text _characterNameText = null;
        [SerializeField]
        private Text _equipmentListHeaderText = null;
        [SerializeField]
        private CommonButton _storeHouseButton = null;
        [SerializeField]
        private Text _equipmentListText = null;
        [SerializeField]
        private ScrollRect _scrollRect = null;
        [SerializeField]
        private ListView _equipmentListView = null;
        [SerializeField]
        private CommonButton _backButton = null;
        [SerializeField]
        private CommonButton _okButton = null;
        [SerializeField]
        private RenderCharacterView _characterRenderView = null;
        Type IDataContextType.DataContextType => typeof(DungeonConfirmationDialogModel);

        public DungeonConfirmationDialogModel ViewModel => (DungeonConfirmationDialogModel)DataContext;

        /// <summary>
        /// Called for each bound view model, so every handler here captures that model and is
        /// registered in DataContextDisposables.
        /// </summary>
        void SetBindingThis(DungeonConfirmationDialogModel value) {
            // The OK label depends only on whether a checkpoint exists: with one, OK leads on to
            // the checkpoint dialog rather than starting directly.
            if (value.TryStartFromCheckpoint(out var _)) {
                _okButton.Label = TermDefinition.Common.Confirmation;
            } else {
                _okButton.Label = TermDefinition.Common.Decide;
            }

            var gamePadController = this.GetDataBagValue<GamePadController>();
            // Every navigation other than GoForward closes with floor 1 and level 1 as fixed
            // arguments.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.RB, _changeCharacterButton, DataContextDisposables, () => {
                Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.CharacterSelection, 1, 1));
            }, true);

            gamePadController.ClickButtonDown(GamePadController.ButtonType.X, _storeHouseButton, DataContextDisposables, () => {
                Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.StoreHouse, 1, 1));
            }, true);

            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _backButton, DataContextDisposables, () => {
                Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.Back, 1, 1));
            }, true);

            gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, _okButton, DataContextDisposables, () => {
                // Confirmation runs as a coroutine because it may chain several dialogs before
                // closing.
                TaskHelper.StartCoroutine(ConfirmBringItemIterator(value));
            }, true);

            // Opens the item operation dialog for the clicked row; the subscription sits in
            // DataContextDisposables with the other per-model bindings.
            this.DataContextDisposables.Add(_equipmentListView.ItemClicked.Subscribe<DungeonConfirmationItemContentModel>(x => {
                TaskHelper.StartCoroutine(ShowItemOperationDialogIterator(value, x)).FireAndForget();
            }));

            // Pad scrolling reports a row index, which is looked up in the list's ItemsSource and
            // cast back to the row model. This opens the same item dialog as a click.
            this.DataContextDisposables.Add(new GamePadScroll(gamePadController, _scrollRect, index => {
                var item = (DungeonConfirmationItemContentModel)_equipmentListView.ItemsSource[index];
                TaskHelper.StartCoroutine(ShowItemOperationDialogIterator(value, item)).FireAndForget();
            }));
        }

        private void SetContentModels(DungeonConfirmationItemContentModel[] value) {
            // A null or empty array shows the no-items message; otherwise the message text is
            // cleared and the list gets the rows.
            _equipmentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.Common.NoItemsFoundMessage;
            _equipmentListView.DataContext = value;
        }

        private void SetBringingItemCountText(string value) {
            _equipmentListHeaderText.text = value;
        }

        private void SetDungeonName(string value) {
            _titleText.text = value;
        }

        private void SetCharacterName(string value) {
            _characterNameText.text = value;
        }

        private void SetRenderCharacter(RenderCharacterViewModel value) {
            _characterRenderView.DataContext = value;
        }

        void OnStart() {

                // Full refresh on each new data context: bindings first, then every displayed
                // property; a null view model skips all of it.
                DataContextChanged.Subscribe(dc => {
                    if (ViewModel == null) { return; }
                    SetBindingThis(ViewModel);
                    SetContentModels(ViewModel?.ContentModels);
                    SetBringingItemCountText(ViewModel?.BringingItemCountText);
                    SetDungeonName(ViewModel?.DungeonName);
                    SetCharacterName(ViewModel?.CharacterName);
                    SetRenderCharacter(ViewModel?.RenderCharacter);
                });

                // Single-property updates, raised for example when the model's Invalidate
                // reassigns ContentModels and BringingItemCountText. RenderCharacter is assigned
                // once by the model and then updated in place, so equipment changes do not arrive
                // through this case.
                SourcePropertyChangedEvent.Subscribe(value => {
                    switch (value.EventArgs.PropertyName) {
                        case nameof(ViewModel.ContentModels):
                            SetContentModels(ViewModel?.ContentModels);
                            break;
                        case nameof(ViewModel.BringingItemCountText):
                            SetBringingItemCountText(ViewModel?.BringingItemCountText);
                            break;
                        case nameof(ViewModel.DungeonName):
                            SetDungeonName(ViewModel?.DungeonName);
                            break;
                        case nameof(ViewModel.CharacterName):
                            SetCharacterName(ViewModel?.CharacterName);
                            break;
                        case nameof(ViewModel.RenderCharacter):
                            SetRenderCharacter(ViewModel?.RenderCharacter);
                            break;
                    }
                });

                // Applies a view model that was assigned before Start ran.
                if (ViewModel != null) {
                    SetBindingThis(ViewModel);
                    SetContentModels(ViewModel?.ContentModels);
                    SetBringingItemCountText(ViewModel?.BringingItemCountText);
                    SetDungeonName(ViewModel?.DungeonName);
                    SetCharacterName(ViewModel?.CharacterName);
                    SetRenderCharacter(ViewModel?.RenderCharacter);
                }
        }

        protected override void StartInternal() {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);

            _characterHeaderText.text = TermDefinition.DungeonConfirmationDialog.SelectedCharacter;
            _changeCharacterButton.Label = TermDefinition.Common.Change;
            _storeHouseButton.Label = TermDefinition.DungeonConfirmationDialog.OpenStoreHouse;
            _backButton.Label = TermDefinition.Common.Back;
            _okButton.Sound = SoundEffects.SystemOk;
            _backButton.Sound = SoundEffects.SystemCancel;
        }

        /// <summary>
        /// Compares the baggage count n with the carry limit and the storehouse free space, giving
        /// three outcomes. If the dungeon allows no items (limit 0) and 0 &lt; n ≤ free space, the
        /// player is offered to send all n items to the storehouse first. If n exceeds the limit,
        /// including n above free space when the limit is 0, the over-capacity dialog shows.
        /// Otherwise the start proceeds, for example with n = 3 and a limit of 5, or n = 0 with
        /// limit 0.
        /// </summary>
        private IEnumerator ConfirmBringItemIterator(DungeonConfirmationDialogModel value) {
            var selectedItemsCount = value.ContentModels.Count();
            if (value.BringingItemMaxCount == 0 && selectedItemsCount > 0 && selectedItemsCount <= value.StorehouseFreeSpace) {
                var message = TermDefinition.DungeonConfirmationDialog.SendToStorehouseConfirmMessage;
                var selections = new List<string> { TermDefinition.Common.Close, TermDefinition.DungeonConfirmationDialog.SendToStorehouse };
                var t = this.GetDialogGroup().ShowAsync(message, CommonDialogMode.Large, null, selections);
                yield return t;

                // A false result ends the coroutine with this dialog still open. If the bulk move
                // stops partway, the over-capacity error shows instead of starting.
                if (t.Result) {
                    if (value.MoveAllBaggageItems()) {
                        yield return this.GetDialogGroup().ShowAsync(TermDefinition.DungeonConfirmationDialog.SendToStorehouseFinishedMessage);
                        yield return GoForwardIterator(value);
                    } else {
                        yield return ShowOwnItemsOverCapacityErrorDialogAsync();
                    }
                }
            } else if (selectedItemsCount > value.BringingItemMaxCount) {
                yield return ShowOwnItemsOverCapacityErrorDialogAsync();
            } else {
                yield return GoForwardIterator(value);
            }
        }

        private IEnumerator GoForwardIterator(DungeonConfirmationDialogModel value) {
            // With a checkpoint, a true answer from the checkpoint dialog starts at the
            // checkpoint's floor and player level, and false starts at floor 1 with level 1. No
            // value ends the coroutine and leaves this dialog open.
            var startFromCheckpoint = value.TryStartFromCheckpoint(out var cp);
            if (startFromCheckpoint) {
                var model = this.GetDataBagValue<BrateVo.DotRike.Pages.DialogModelFactory>().CreateDungeonCheckpoint(value.DungeonMasterId, cp);
                var t = this.GetDialogGroup().ShowAsync<bool?>(model);
                yield return t;

                if (!t.Result.HasValue) { yield break; }

                if (t.Result.Value) {
                    Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.GoForward, cp.FloorNumber, cp.StartPlayerLevel));
                } else {
                    Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.GoForward, 1, 1));
                }
            } else {
                // Without a checkpoint the start is floor 1 at PlayerInitialLevel, which the model
                // can raise above 1 only for special dungeons.
                Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.GoForward, 1, value.PlayerInitialLevel));
            }
        }

        /// <summary>
        /// Offers Close or sorting items: a true result closes this dialog with the MyBag
        /// navigation type, and false keeps it open.
        /// </summary>
        private Task ShowOwnItemsOverCapacityErrorDialogAsync() {
            var message = TermDefinition.DungeonConfirmationDialog.OwnItemsOverCapacityErrorMessage;
            var selections = new List<string> { TermDefinition.Common.Close, TermDefinition.DungeonConfirmationDialog.SortItems };
            return this.GetDialogGroup().ShowAsync(message, CommonDialogMode.Large, null, selections)
                          .OnSuccess(r => {
                              if (r) {
                                  Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.MyBag, 1, 1));
                              }
                          });
        }

        private IEnumerator ShowItemOperationDialogIterator(DungeonConfirmationDialogModel model, DungeonConfirmationItemContentModel contentModel) {
            var item = contentModel.Item;
            // Equip is offered only for item types that can be equipped, and IsEquiped passes the
            // row's current state.
            var canEquip = contentModel.Item.ItemMaster.Type.CanEquip();
            var itemOpModel = this.GetDataBagValue<BrateVo.DotRike.Pages.DialogModelFactory>().CreateHomeItemOperation(item, canEquip, contentModel.IsEquiped, ItemStorageType.Baggage);
            var t = this.GetDialogGroup().ShowAsync<HomeItemOperationResultType>(itemOpModel);
            yield return t;

            // Each branch that changes items ends in a model method that calls Invalidate, or in
            // Invalidate itself. Invalidate rebuilds the rows and count text, so the list redraws
            // through the property change events.
            switch (t.Result) {
                case HomeItemOperationResultType.Equip:
                    // Cursed items are refused here with a message, so this path never calls
                    // model.Equip for them.
                    if (item.IsCursed) {
                        yield return this.GetDialogGroup().ShowAsync(TermDefinition.HomePage.CursedItemsCanNotBeEquipped);
                    } else {
                        model.Equip(item);
                    }
                    break;

                case HomeItemOperationResultType.Sell:
                    yield return ConfirmSellIterator(model, item);
                    break;

                case HomeItemOperationResultType.Move:
                    // The move goes through the shared helper on the item selection dialog. The
                    // model refreshes and the move sound plays only when the helper reports
                    // success.
                    var moveItemTask = HomeItemSelectionDialog.MoveItemToStorehouseAsync(model.ItemModel, this, item.Id);
                    yield return moveItemTask;
                    if (moveItemTask.Result) {
                        model.Invalidate();
                        this.Play(SoundEffects.SystemMoveItem);
                    }
                    break;

                case HomeItemOperationResultType.Close:
                    break;
            }
        }

        private IEnumerator ConfirmSellIterator(DungeonConfirmationDialogModel value, Item item) {
            var model = this.GetDataBagValue<BrateVo.DotRike.Pages.DialogModelFactory>().CreateHomeItemSelling(new[] { item });
            var t = this.GetDialogGroup().ShowAsync<bool>(model);
            yield return t;
            // The sale happens only after the selling dialog confirms; SellItem then passes the id
            // to the item model and refreshes the rows.
            if (t.Result) {
                this.Play(SoundEffects.EffectMoneyCheckOut);
                value.SellItem(item.Id);
            }
        }
    }
}
