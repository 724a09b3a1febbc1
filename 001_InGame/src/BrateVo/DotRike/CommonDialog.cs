/*
 * A confirmation dialog built on the navigation library's CommonDialog. It supplies localized
 * close, cancel and OK labels and plays the open sound on start. On each data context change it
 * assigns button sounds and maps game pad buttons by dialog mode. In BackOnly mode both A and B
 * close with false through the close button. In any other mode, A closes with true through the
 * positive button and B closes with false through the negative button.
 */
using DialogBase = TaskNavigation.Navigatables.Dialogs.DialogBase;
using UnityEngine;
using UnityEngine.UI;
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.UI;
using BrateVo.DotRike;
using UniRx;
using TaskNavigation;
using TaskNavigation.Navigatables;
using WelneLio.UI.Controls;

namespace BrateVo.DotRike
{
    /// <summary>
    /// 汎用的な確認ダイアログ
    /// </summary>
    public class CommonDialog : TaskNavigation.Navigatables.Dialogs.CommonDialog, IAudioConsumer, WelneLio.UI.Controls.IComposite
    {
        protected override string CloseButtonText => TermDefinition.Common.Close;
        protected override string NegativeButtonText => TermDefinition.Common.Cancel;
        protected override string PositiveButtonText => TermDefinition.Common.Ok;

        protected override void StartInternal()
        {
            base.StartInternal();

            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);
        }

        protected override void OnDataContextChanged()
        {
            base.OnDataContextChanged();

            CommonDialogModel viewModel = this.DataContext as CommonDialogModel;

            // All three buttons must be CommonButton instances, because each as-cast result is
            // used without a null check.
            CommonButton closeButton = this.CloseButton as CommonButton;
            closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;

            CommonButton negativeButton = this.NegativeButton as CommonButton;
            negativeButton.Sound = ResourceModel.SoundEffects.SystemCancel;

            CommonButton positiveButton = this.PositiveButton as CommonButton;
            positiveButton.Sound = ResourceModel.SoundEffects.SystemOk;

            // Without a game pad controller in the data bag, only the button sounds are set; the
            // bindings go into DataContextDisposables.
            var pad = this.GetDataBagValue<GamePadController>();

            if (pad != null)
            {
                switch (viewModel.Mode)
                {
                    case CommonDialogMode.BackOnly:
                        pad.ButtonDown(GamePadController.ButtonType.A, closeButton, DataContextDisposables, () => Close(false));
                        pad.ButtonDown(GamePadController.ButtonType.B, closeButton, DataContextDisposables, () => Close(false), false);
                        break;
                    default:
                        pad.ButtonDown(GamePadController.ButtonType.A, positiveButton, DataContextDisposables, () => Close(true));
                        pad.ButtonDown(GamePadController.ButtonType.B, negativeButton, DataContextDisposables, () => Close(false));
                        break;
                }
            }
        }
    }
}
