/*
 * Drives the dialog that asks whether to enter a dungeon from its first floor or from a saved
 * checkpoint, and returns a nullable bool to whoever shows it. StartInternal fills the fixed
 * labels and wires the A and B pad buttons once. OnStart then binds the view model immediately and
 * again on each data context change. Each binding writes the dungeon title, checkpoint floor and
 * start level, and rebinds the Y button to ConfirmAsync, which closes with true only after the tip
 * step succeeds. The dungeon confirmation dialog treats true as starting at the checkpoint, false
 * as starting at floor 1 level 1, and no value as staying put.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Navigatables.Dialogs;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;

namespace BrateVo.DotRike.Pages.Home {
    [DataContextType(typeof(DungeonCheckpointDialogModel))]
    public class DungeonCheckpointDialog : ResultDialogBase<bool?>, IDataContextType, IDialogUser {
        [SerializeField]
        private Text _titleText = null;
        [SerializeField]
        private Text _descriptionText = null;
        [SerializeField]
        private Text _startLevelText = null;
        [SerializeField]
        private Text _firstFloorHeaderText = null;
        [SerializeField]
        private CommonButton _firstFloorStartButton = null;
        [SerializeField]
        private Text _checkpointHeaderText = null;
        [SerializeField]
        private CommonButton _checkpointStartButton = null;
        [SerializeField]
        private CommonButton _backButton = null;
        Type IDataContextType.DataContextType => typeof(DungeonCheckpointDialogModel);

        public DungeonCheckpointDialogModel ViewModel => (DungeonCheckpointDialogModel)DataContext;

        /// <summary>
        /// Runs once per bound view model. The Y handler goes into DataContextDisposables, tying it
        /// to this data context, while the A and B handlers live in Disposables for the whole
        /// dialog.
        /// </summary>
        void SetBindingThis(DungeonCheckpointDialogModel value) {
            _titleText.text = value.Title;
            _checkpointStartButton.Label = string.Format(TermDefinition.DungeonCheckpointDialog.CheckpointStartFormat, value.Checkpoint.FloorNumber);
            _startLevelText.text = string.Format(TermDefinition.DungeonCheckpointDialog.StartLevelFormat, value.Checkpoint.StartPlayerLevel);

            {
                // DataContext変更や詳細表示中に入力したとき用にひとまず入れておく
                var gamePadController = this.GetDataBagValue<GamePadController>();
                gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, _checkpointStartButton, DataContextDisposables,
                    () => ConfirmAsync().FireAndForget(), true);
            }
        }

        void OnStart() {

                // Rebinds on every data context change; a null view model skips binding, so the
                // texts keep their last values.
                DataContextChanged.Subscribe(dc => {
                    if (ViewModel == null) { return; }
                    SetBindingThis(ViewModel);
                });

                SourcePropertyChangedEvent.Subscribe(value => {
                    switch (value.EventArgs.PropertyName) {
                        case nameof(ViewModel.Checkpoint):
                            break;
                    }
                });

                // Binds a view model that was already assigned when Start ran.
                if (ViewModel != null) { SetBindingThis(ViewModel); }
        }

        protected override void StartInternal() {
            base.StartInternal();
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _descriptionText.text = TermDefinition.DungeonCheckpointDialog.Description;
            _firstFloorHeaderText.text = TermDefinition.DungeonCheckpointDialog.FirstFloor;
            _checkpointHeaderText.text = TermDefinition.Common.Checkpoint;
            _firstFloorStartButton.Label = TermDefinition.DungeonCheckpointDialog.FirstFloorStart;
            _backButton.Label = TermDefinition.Common.Back;
            _firstFloorStartButton.Sound = SoundEffects.SystemOk;
            _backButton.Sound = SoundEffects.SystemCancel;

            var gamePadController = this.GetDataBagValue<GamePadController>();
            // A picks the first floor: Close(false) makes the confirmation dialog start at floor 1
            // with level 1 and ignore the checkpoint.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _firstFloorStartButton, Disposables, () => {
                Close(false);
            }, true);
            // B closes without passing a result, unlike the A button and the checkpoint path.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _backButton, Disposables, () => {
                Close();
            }, true);
        }

        /// <summary>
        /// Tip 7200, while unread, is shown (cancellable) before confirming; the dialog closes only when the tip
        /// reports true, otherwise it stays open.
        /// </summary>
        private Task ConfirmAsync() {
            return this.GetDataBagValue<HelpManager>()
                  .PlaySuppressibleTipsAsync(7200, isCancellable: true)
                  .OnSuccess(r => {
                      // A false result from the tip leaves the dialog open, so the player can
                      // choose again; this path never closes with false.
                      if (r) {
                          Close(true);
                      }
                  });
        }
    }
}
