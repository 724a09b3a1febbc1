/*
 * Shows a dialog with a description text and a thumbnail image taken from an ImageDialogModel.
 * OnStart pushes both values to the UI when the data context changes, when a Description or
 * ImageId property change arrives, and once for a model that is already set. StartInternal plays
 * the open sound, sets up the close button, and maps the gamepad B button to closing.
 */
using WelneLio;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.ComponentModel;
using WelneLio.UI.Controls;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using BrateVo.DotRike.ResourceModel;

namespace BrateVo.DotRike.Pages.Dungeon
{
    [DataContextType(typeof(ImageDialogModel))]
    public class ImageDialog : DialogBase, IDataContextType, IAudioConsumer, IComposite
    {
        [SerializeField]
        Text _descriptionText;
        [SerializeField]
        Image _thumbnailImage;
        [SerializeField]
        CommonButton _closeButton;

        Type IDataContextType.DataContextType { get { return typeof(ImageDialogModel); } }
        public new ImageDialogModel ViewModel { get { return (ImageDialogModel)this.DataContext; } }
        void SetDescription(String value)
        {
            _descriptionText.text = value;
        }

        void SetImageId(int value)
        {
            // The id is passed straight to SetThumbnailImage; a null model would pass 0.
            this._thumbnailImage.SetThumbnailImage(value);
        }
        void OnStart()
        {
            this.DataContextChanged.Subscribe((dc) =>
            {
                // A cleared data context leaves the previous text and image in place.
                if (this.ViewModel == null)
                {
                    return;
                }

                SetDescription(this.ViewModel == null ? default(String) : this.ViewModel.Description);
                SetImageId(this.ViewModel == null ? default(int) : this.ViewModel.ImageId);
            });
            this.SourcePropertyChangedEvent.Subscribe((value) =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // These case strings must equal the model's property names exactly, or updates
                    // for them are ignored.
                    case "Description":
                        SetDescription(this.ViewModel == null ? default(String) : this.ViewModel.Description);
                        return;
                    case "ImageId":
                        SetImageId(this.ViewModel == null ? default(int) : this.ViewModel.ImageId);
                        return;
                }
            });

            // This applies a model that is already present at start, so the dialog does not wait
            // for a change event.
            var viewModel = this.ViewModel;
            if (viewModel != null)
            {
                SetDescription(this.ViewModel == null ? default(String) : this.ViewModel.Description);
                SetImageId(this.ViewModel == null ? default(int) : this.ViewModel.ImageId);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            this.OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            this._closeButton.Sound = SoundEffects.SystemCancel;

            // The B button behaves as a click on the close button, and the binding is kept in
            // Disposables.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, this._closeButton, this.Disposables, () => this.Close());
        }
    }
}
