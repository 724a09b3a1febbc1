/*
 * Shows the name of a gift and its contents as a list of GalleryRewardContentModel entries, and
 * closes on the close button or gamepad B. Bindings are pushed when the data context changes, when
 * a named property changes, and once at start.
 */
using System;
using BrateVo.DotRike.Common.Thumbnail;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using WelneLio.UI.Controls;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(GalleryRewardDetailDialogModel))]
    public class GalleryRewardDetailDialog : DialogBase, IDataContextType, IDialogUser, IComposite, IAudioConsumer
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private ListView _itemListView;
        [SerializeField] private CommonButton _closeButton;

        System.Type IDataContextType.DataContextType => typeof(GalleryRewardDetailDialogModel);

        public GalleryRewardDetailDialogModel ViewModel => (GalleryRewardDetailDialogModel) DataContext;

        /// <summary>
        /// The list view builds one GalleryRewardContent per array element.
        /// </summary>
        private void SetContentModels(GalleryRewardContentModel[] value)
        {
            _itemListView.DataContext = value;
        }

        private void SetName(string value)
        {
            _titleText.text = value;
        }

        private void OnStart()
        {
            // A null context is ignored and the old contents stay shown.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetContentModels(ViewModel == null ? default : ViewModel.ContentModels);
                SetName(ViewModel == null ? default : ViewModel.Name);
            });
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // An "Items" notification is matched and deliberately ignored, because the
                    // view does not show that property.
                    case "Items":
                        break;
                    case nameof(GalleryRewardDetailDialogModel.ContentModels):
                        // Only ContentModels and Name reach the UI; any other property name falls
                        // through with no effect.
                        SetContentModels(ViewModel == null ? default : ViewModel.ContentModels);
                        break;
                    case nameof(GalleryRewardDetailDialogModel.Name):
                        SetName(ViewModel == null ? default : ViewModel.Name);
                        break;
                }
            });
            // Catches a model that was assigned before the subscriptions above were made.
            if (ViewModel != null)
            {
                SetContentModels(ViewModel == null ? default : ViewModel.ContentModels);
                SetName(ViewModel == null ? default : ViewModel.Name);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            // The bindings are set up before the sound plays and the close label and gamepad
            // handler are set.
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // The B handler is owned by Disposables, so it ends with the dialog.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
