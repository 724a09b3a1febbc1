/*
 * Shows an obtained item to the player, with a description, a thumbnail and the item's own
 * description text, and closes on the close button or gamepad B. Values come from
 * GotBreadDialogModel and are pushed when the data context changes, when one named property
 * changes, and once at start if a model is already set. An open sound plays as setup finishes.
 */
using System;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common.Thumbnail;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(GotBreadDialogModel))]
    public class GotBreadDialog : DialogBase, IDataContextType, IAudioConsumer, IComposite
    {
        [SerializeField] private Text _descriptionText;
        [SerializeField] private ContentControl _thumbnailControl;
        [SerializeField] private Text _itemDescriptionText;
        [SerializeField] private CommonButton _closeButton;

        System.Type IDataContextType.DataContextType => typeof(GotBreadDialogModel);

        public GotBreadDialogModel ViewModel => (GotBreadDialogModel) DataContext;

        private void SetDescription(string value)
        {
            _descriptionText.text = value;
        }

        private void SetThumbnail(ItemThumbnailContentModel value)
        {
            // The thumbnail model is handed to a ContentControl, which picks the view that renders
            // it.
            _thumbnailControl.DataContext = value;
        }

        private void SetItemDescription(string value)
        {
            _itemDescriptionText.text = value;
        }

        private void OnStart()
        {
            // A null context is ignored, so whatever texts and thumbnail were shown stay visible.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetDescription(ViewModel == null ? default : ViewModel.Description);
                SetThumbnail(ViewModel == null ? default : ViewModel.Thumbnail);
                SetItemDescription(ViewModel == null ? default : ViewModel.ItemDescription);
            });
            // Each handled property name updates only its own element. In this path a null model
            // clears that element, because default is null for strings and for the thumbnail
            // model.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(GotBreadDialogModel.Description):
                        SetDescription(ViewModel == null ? default : ViewModel.Description);
                        break;
                    // ItemName is matched but changes nothing, because this dialog has no element
                    // for the item name.
                    case nameof(GotBreadDialogModel.ItemName):
                        break;
                    case nameof(GotBreadDialogModel.Thumbnail):
                        SetThumbnail(ViewModel == null ? default : ViewModel.Thumbnail);
                        break;
                    case nameof(GotBreadDialogModel.ItemDescription):
                        SetItemDescription(ViewModel == null ? default : ViewModel.ItemDescription);
                        break;
                }
            });
            // Covers a model that was assigned before OnStart subscribed, which would otherwise
            // leave the dialog empty.
            if (ViewModel != null)
            {
                SetDescription(ViewModel == null ? default : ViewModel.Description);
                SetThumbnail(ViewModel == null ? default : ViewModel.Thumbnail);
                SetItemDescription(ViewModel == null ? default : ViewModel.ItemDescription);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            // Bindings come first, then the sound plays and the button is set up.
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // Gamepad B and the close button close the dialog; the handler is owned by
            // Disposables.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
