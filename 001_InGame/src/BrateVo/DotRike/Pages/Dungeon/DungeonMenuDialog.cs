/*
 * A dialog with seven buttons, each of which closes it with its own DungeonMenuDialogResult,
 * whether it is clicked or its bound pad button is pressed. On start it binds the view model,
 * which decides whether the suspend button shows, and it binds again whenever the data context
 * changes. It then plays the open sound, sets the labels and wires the pad. All pad subscriptions
 * go into Disposables.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// The dungeon menu: items, underfoot, status, message history, settings and suspend; it
    /// closes with the choice.
    /// </summary>
    [DataContextType(typeof(DungeonMenuDialogModel))]
    public class DungeonMenuDialog : ResultDialogBase<DungeonMenuDialogResult>, IDataContextType, IAudioConsumer
    {
        [SerializeField] private CommonButton _itemButton = default!;
        [SerializeField] private CommonButton _footButton = default!;
        [SerializeField] private CommonButton _statusButton = default!;
        [SerializeField] private CommonButton _messageHistoryButton = default!;
        [SerializeField] private CommonButton _settingButton = default!;
        [SerializeField] private CommonButton _suspendButton = default!;
        [SerializeField] private CommonButton _closeButton = default!;

        Type IDataContextType.DataContextType => typeof(DungeonMenuDialogModel);

        /// <summary>
        /// The cast gives null while no data context is set, and that is why the callers check for
        /// null; a context of another type would throw here.
        /// </summary>
        public DungeonMenuDialogModel ViewModel => (DungeonMenuDialogModel)DataContext;

        private void SetBindingThis(DungeonMenuDialogModel value)
        {
            // The suspend button is the only part that depends on the model: it is hidden while
            // IsTutorial is true, and it shows again if a later model is not a tutorial.
            _suspendButton.gameObject.SetActive(!value.IsTutorial);
        }

        private void OnStart()
        {
            // The subscription covers contexts set after start, and the check below covers one set
            // before it, so the binding applies in either order. A null context is skipped and the
            // last binding stays.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
            });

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

            _itemButton.Label = TermDefinition.Common.Item;
            _footButton.Label = TermDefinition.DungeonItemSelectionDialog.UnderFoot;
            _statusButton.Label = TermDefinition.Common.Status;
            _messageHistoryButton.Label = TermDefinition.DungeonMessageHistoryDialog.Title;
            _settingButton.Label = TermDefinition.DungeonSettingDialog.Title;
            _suspendButton.Label = TermDefinition.Common.Suspend;
            _closeButton.Label = TermDefinition.Common.Close;
            // Only the close button gets the cancel sound in place of its default.
            _closeButton.Sound = SoundEffects.SystemCancel;

            // The controller is read from the data bag. Each call ties one pad button and a click
            // on its on-screen button to one result; for example, Y or the underfoot button closes
            // with Foot.
            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(GamePadController.ButtonType.A, _itemButton, Disposables, () => Close(DungeonMenuDialogResult.Item));
            gamePad.ClickButtonDown(GamePadController.ButtonType.Y, _footButton, Disposables, () => Close(DungeonMenuDialogResult.Foot));
            gamePad.ClickButtonDown(GamePadController.ButtonType.X, _statusButton, Disposables, () => Close(DungeonMenuDialogResult.CharacterStatus));
            gamePad.ClickButtonDown(GamePadController.ButtonType.LB, _messageHistoryButton, Disposables, () => Close(DungeonMenuDialogResult.MessageHistory));
            gamePad.ClickButtonDown(GamePadController.ButtonType.RB, _settingButton, Disposables, () => Close(DungeonMenuDialogResult.Setting));
            gamePad.ClickButtonDown(GamePadController.ButtonType.Back, _suspendButton, Disposables, () => Close(DungeonMenuDialogResult.Suspend));
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(DungeonMenuDialogResult.Close));
        }
    }
}
