/*
 * Dialog that lists a dungeon's floors and returns a DungeonSelectionResult telling the caller to
 * go back, enter a floor or open the bag. A floor can be chosen by a list click or by gamepad
 * scroll selection; both start the same coroutine. That coroutine rejects locked floors, confirms
 * the floor and, if the player carries baggage items, offers to send them all to the storehouse
 * before closing with GoForward and the floor number. If moving the baggage fails, an
 * over-capacity dialog offers to sort items, which closes with MyBag.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using GeneratedCommon.Tasks;
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(PuzzleFloorSelectionDialogModel))]
    public class PuzzleFloorSelectionDialog : ResultDialogBase<HomeViewBase.DungeonSelectionResult>, IDataContextType, IDialogUser, IComposite, IAudioConsumer, IDramaConsumer
    {
        [SerializeField] Text _titleText;
        [SerializeField] ScrollRect _scrollRect;
        [SerializeField] ListView _contentListView;
        [SerializeField] CommonButton _closeButton;

        #region IDataContextTypeの実装

        Type IDataContextType.DataContextType => typeof(PuzzleFloorSelectionDialogModel);

        public PuzzleFloorSelectionDialogModel ViewModel => (PuzzleFloorSelectionDialogModel)DataContext;

        #endregion

        /// <summary>
        /// The gamepad scroll index is used directly as an index into _contentListView.ItemsSource,
        /// so it relies on the list order matching ContentModels. The GamePadScroll goes into
        /// Disposables, the view's lifetime, while the item-click subscription goes into
        /// DataContextDisposables.
        /// </summary>
        private void SetBindingThis(PuzzleFloorSelectionDialogModel value)
        {
            Disposables.Add(new GamePadScroll(
                this.GetDataBagValue<GamePadController>(),
                _scrollRect,
                index =>
                {
                    var dt = (PuzzleFloorSelectionContentModel)_contentListView.ItemsSource[index];
                    TaskHelper.StartCoroutine(SelectExpeditionIterator(dt, value)).FireAndForget();
                }));

            _contentListView.DataContext = value.ContentModels;
            DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe<PuzzleFloorSelectionContentModel>(x =>
            {
                TaskHelper.StartCoroutine(SelectExpeditionIterator(x, value)).FireAndForget();
            }
            ));
        }

        /// <summary>
        /// Binds on every non-null data-context change and once at start if a model is already
        /// present.
        /// </summary>
        private void OnStart()
        {
            this.DataContextChanged.Subscribe(dc =>
            {
                // バインド変更イベントの時にnullの場合、即抜けする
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
                    case "ContentModels":
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        /// <summary>
        /// The open sound plays and the fixed texts are set after OnStart. B or the close button
        /// closes with Back and the fixed values 1 and 1.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.PuzzleFloorSelectionDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;

            this.GetDataBagValue<GamePadController>().ClickButtonDown(
                GamePadController.ButtonType.B,
                _closeButton,
                Disposables,
                () => Close(
                    new HomeViewBase.DungeonSelectionResult(
                        HomeViewBase.SelectDungeonNavigationType.Back, 1 , 1)));
        }

        #region OnClick

        /// <summary>
        /// A locked floor shows a message, waits for it to close, then stops. Otherwise a
        /// Yes/Cancel confirmation follows, and Cancel leaves the dialog open. With baggage, a
        /// second question with Close and SendToStorehouse buttons follows, and declining it ends
        /// without closing. If the move succeeds, the coroutine waits for the finished message and
        /// then closes with GoForward and the chosen floor. If it fails, the over-capacity dialog
        /// is shown and the coroutine stops.
        /// </summary>
        private IEnumerator SelectExpeditionIterator(PuzzleFloorSelectionContentModel data, PuzzleFloorSelectionDialogModel model)
        {
            if (data.IsLocked)
            {
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.PuzzleFloorSelectionDialog.Locked);
                yield break;
            }

            var dialog = this.GetDialogGroup().ShowAsync(
                string.Format(TermDefinition.PuzzleFloorSelectionDialog.StartConfirmationFormat, data.FloorNumber),
                CommonDialogMode.YesCancel);
            yield return dialog;
            if (dialog.Result)
            {
                if (model.ExistsBaggageItems)
                {
                    var text = TermDefinition.DungeonConfirmationDialog.SendToStorehouseConfirmMessage;
                    var buttons = new[] { TermDefinition.Common.Close, TermDefinition.DungeonConfirmationDialog.SendToStorehouse };
                    var t = this.GetDialogGroup().ShowAsync(
                        text,
                        CommonDialogMode.YesCancel,
                        null,
                        buttons);
                    yield return t;
                    if (!t.Result) yield break;

                    if (model.MoveAllBaggageItems())
                    {
                        yield return this.GetDialogGroup().ShowAsync(
                            TermDefinition.DungeonConfirmationDialog.SendToStorehouseFinishedMessage);
                    }
                    else
                    {
                        yield return ShowOwnItemsOverCapacityErrorDialogAsync();
                        yield break;
                    }
                }

                Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.GoForward, data.FloorNumber , 1));
            }
        }

        /// <summary>
        /// The continuation runs only when the dialog task succeeds. A true result closes with
        /// MyBag; a false one leaves this dialog open.
        /// </summary>
        private Task ShowOwnItemsOverCapacityErrorDialogAsync()
        {
            var buttons = new[] { TermDefinition.Common.Close, TermDefinition.DungeonConfirmationDialog.SortItems };
            var t = this.GetDialogGroup().ShowAsync(
                TermDefinition.DungeonConfirmationDialog.OwnItemsOverCapacityErrorMessage,
                CommonDialogMode.YesCancel,
                null,
                buttons);
            return t.OnSuccess(r =>
            {
                if (r)
                {
                    Close(new HomeViewBase.DungeonSelectionResult(HomeViewBase.SelectDungeonNavigationType.MyBag, 1 , 1));
                }
            });
        }

        #endregion
    }
}
