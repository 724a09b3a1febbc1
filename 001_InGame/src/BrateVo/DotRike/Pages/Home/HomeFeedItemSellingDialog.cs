/*
 * Shows a fixed explanatory message above a list of items and offers only a close action. The view
 * model supplies an array of row models. OnStart hands that array to the list view as its data
 * context on each data-context change, on a ContentModels change, and once at start. StartInternal
 * then plays the opening sound, sets the labels and maps gamepad B to closing.
 */
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using System;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(HomeFeedItemSellingDialogModel))]
    public class HomeFeedItemSellingDialog : DialogBase, IDataContextType, IAudioConsumer
    {
        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private ListView _contentListView;
        
        [SerializeField]
        private CommonButton _closeButton;

        Type IDataContextType.DataContextType => typeof(HomeFeedItemSellingDialogModel);

        public HomeFeedItemSellingDialogModel ViewModel => (HomeFeedItemSellingDialogModel)DataContext;

        private void SetContentModels(HomeFeedItemSellingContentModel[] value)
        {
            _contentListView.DataContext = value;
        }

        private void OnStart()
        {
            // A null view model is ignored, leaving the current list in place.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel is null)
                {
                    return;
                }

                SetContentModels(ViewModel?.ContentModels);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(HomeFeedItemSellingDialogModel.ContentModels):
                        SetContentModels(ViewModel?.ContentModels);
                        break;
                    default:
                        break;
                }
            });

            // Fills the list when the view model was set before Start.
            if (ViewModel is not null)
            {
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _descriptionText.text = TermDefinition.HomeFeedItemSellingDialog.CannotBeSoldItemAreIncluded;

            var gamePadController = this.GetDataBagValue<GamePadController>();
            // The close handler is registered in Disposables, so it lasts as long as the dialog;
            // Close is called without a result value.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
