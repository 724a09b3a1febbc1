/*
 * Shows a license notice dialog. The title comes from LicenseDialogModel and the body from the
 * static licenses array. It closes from the close button or gamepad B. Opening plays the
 * open-dialog sound, and the close button carries the cancel sound.
 */
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using WelneLio.UI.Controls;
using WelneLio;
using System.ComponentModel;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(LicenseDialogModel))]
    public partial class LicenseDialog : DialogBase, IDataContextType, IAudioConsumer, IComposite
    {
        [SerializeField]
        Text _titleText;
        [SerializeField]
        Text _descriptionText;
        [SerializeField]
        CommonButton _closeButton;

        System.Type IDataContextType.DataContextType
        {
            get { return typeof(LicenseDialogModel); }
        }

        public LicenseDialogModel ViewModel
        {
            get { return (LicenseDialogModel)DataContext; }
        }

        void SetTitleText(string value)
        {
            _titleText.text = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
                    {
                        // A null context leaves the current title in place.
                        if (ViewModel == null)
                        {
                            return;
                        }

                        SetTitleText(ViewModel?.TitleText);
                    });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case "TitleText":
                                SetTitleText(ViewModel?.TitleText);
                        break;
                }
            });

            // Covers a model that was set before OnStart subscribed.
            if (ViewModel != null)
            {
                SetTitleText(ViewModel?.TitleText);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();
            // The open sound plays once, when the dialog starts.
            this.Play(SoundEffects.SystemOpenDialog);
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // Entries are separated by a blank line; with the single entry present the body is
            // that entry alone.
            _descriptionText.text = string.Join("\n\n", licenses);
            // The handler goes into Disposables rather than DataContextDisposables because it does
            // not depend on the data context.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () =>
            {
                Close();
            });
        }

        /// <summary>
        /// Each element is one notice block in the body; a new notice is added as another element.
        /// </summary>
        static readonly string[] licenses = new string[]
        {
            "\"Source Han Sans\" is lisenced under the SIL Open Font License 1.1\nhttps://github.com/adobe-fonts/source-han-sans",
        };
    }
}
