/*
 * Fills and runs the confirmation shown before a save is sent to the cloud or restored from it.
 * StartInternal runs the base start, then OnStart, which binds the model now and again each time
 * the data context changes. It then sets the fixed labels and binds A to OK and B to cancel, which
 * close the dialog with true and false. SetBindingThis picks the title and description by
 * direction and writes the play times of the cloud and local copies. The saved date stays blank
 * unless the cloud copy has both a play time and a date.
 */
using System;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// Asks before a save goes to the cloud or comes back from it, beside the play times of both
    /// copies; closes true on OK and false on cancel.
    /// </summary>
    [DataContextType(typeof(CloudSaveAndRestoreDialogModel))]
    public class CloudSaveAndRestoreDialog : ResultDialogBase<bool>, IDataContextType, IDialogUser, IAudioConsumer, IComposite
    {
        [SerializeField]
        Text _titleText = null;

        [SerializeField]
        Text _descriptionText = null;

        [SerializeField]
        Text _cloudLabelText = null;

        [SerializeField]
        Text _cloudPlayTimeText = null;

        [SerializeField]
        Text _cloudSavedTimeText = null;

        [SerializeField]
        Text _localLabelText = null;

        [SerializeField]
        Text _localPlayTimeText = null;

        [SerializeField]
        CommonButton _cancelButton = null;

        [SerializeField]
        CommonButton _okButton = null;

        Type IDataContextType.DataContextType => typeof(CloudSaveAndRestoreDialogModel);

        public CloudSaveAndRestoreDialogModel ViewModel => (CloudSaveAndRestoreDialogModel)DataContext;

        /// <summary>
        /// Only the texts that depend on the model are set here; the fixed labels and buttons are
        /// set once in StartInternal.
        /// </summary>
        void SetBindingThis(CloudSaveAndRestoreDialogModel value)
        {
            if (value.IsSaveToCloud)
            {
                _titleText.text = TermDefinition.TitleSettingDialog.SaveToCloud;
                _descriptionText.text = TermDefinition.CloudSaveAndRestoreDialog.SaveDescription;
            }
            else
            {
                _titleText.text = TermDefinition.TitleSettingDialog.RestoreFromCloud;
                _descriptionText.text = TermDefinition.CloudSaveAndRestoreDialog.RestoreDescription;
            }

            // Without a readable copy in the cloud its play time reads "None" and no date is shown
            // (the empty slot's own time tells nothing).
            var playTimeLabel = TermDefinition.PlayRecordDialog.TotalPlayTimeLabel;
            // Example: with a cloud play time the line is the label, a space and the FormatDigital
            // text; without one it ends in the None term instead.
            _cloudPlayTimeText.text = playTimeLabel + " " + (value.CloudPlayTime.HasValue ? value.CloudPlayTime.Value.FormatDigital() : TermDefinition.Common.None);
            _cloudSavedTimeText.text = value.CloudPlayTime.HasValue && value.CloudModifiedTime.HasValue
                ? TermDefinition.CloudSaveAndRestoreDialog.LastSavedLabel + " " + value.CloudModifiedTime.Value.Format()
                : "";
            // The local play time is not nullable, so this line always shows a formatted time.
            _localPlayTimeText.text = playTimeLabel + " " + value.LocalPlayTime.FormatDigital();
        }

        void OnStart()
        {
            // Rebinds whenever a new model is assigned; a null context leaves the texts as they
            // were last set.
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
            // Binding comes after the base start and before the sound, labels and key bindings
            // below.
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _cloudLabelText.text = TermDefinition.CloudSaveAndRestoreDialog.CloudDataLabel;
            _localLabelText.text = TermDefinition.CloudSaveAndRestoreDialog.LocalDataLabel;
            _cancelButton.Label = TermDefinition.Common.Cancel;
            // Only cancel gets the cancel sound; OK keeps the button's default.
            _cancelButton.Sound = SoundEffects.SystemCancel;
            _okButton.Label = TermDefinition.Common.Ok;

            // These bindings go to Disposables, not DataContextDisposables, so they are made once
            // for the dialog and not redone when the model changes.
            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _cancelButton, Disposables, () => Close(false));
            gamePad.ClickButtonDown(GamePadController.ButtonType.A, _okButton, Disposables, () => Close(true));
        }
    }
}
