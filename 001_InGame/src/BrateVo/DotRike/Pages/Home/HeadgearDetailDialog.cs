/*
 * Shows an item's name, description and ability text, with a character rendered wearing it, and
 * returns true when the player picks equip or false on close. OnStart binds the view model's
 * properties to the text fields and the character view. It does this on each data-context change,
 * on individual property changes, and once for a context that is already present. StartInternal
 * runs that binding first. It then sets the fixed labels, plays the opening sound and maps gamepad
 * buttons A and B to the two results.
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
    [DataContextType(typeof(HeadgearDetailDialogModel))]
    public class HeadgearDetailDialog : ResultDialogBase<bool>, IDataContextType, IAudioConsumer, IDialogUser
    {
        [SerializeField]
        protected RenderCharacterView _characterRenderView;

        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Text _abilityLabelText;

        [SerializeField]
        private Text _abilityValueText;

        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private CommonButton _closeButton;

        [SerializeField]
        private CommonButton _equipButton;

        Type IDataContextType.DataContextType => typeof(HeadgearDetailDialogModel);

        /// <summary>
        /// The cast throws if DataContext holds another type, and a null context gives null.
        /// </summary>
        public HeadgearDetailDialogModel ViewModel => (HeadgearDetailDialogModel)DataContext;

        private void SetBindingThis(HeadgearDetailDialogModel value)
        {
        }

        private void SetName(string value)
        {
            _titleText.text = value;
        }

        private void SetDescription(string value)
        {
            _descriptionText.text = value;
        }

        /// <summary>
        /// An empty or null ability text is shown as the common None term rather than as a blank
        /// field.
        /// </summary>
        private void SetEffectiveText(string value)
        {
            _abilityValueText.text = string.IsNullOrEmpty(value) ? TermDefinition.Common.None : value;
        }

        private void SetRenderCharacter(RenderCharacterViewModel value)
        {
            _characterRenderView.DataContext = value;
        }

        private void OnStart()
        {
            // Refreshes every field whenever a new view model is assigned; a cleared context
            // leaves the previous values on screen.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel is null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
                
                SetName(ViewModel?.Name);

                SetDescription(ViewModel?.Description);

                SetEffectiveText(ViewModel?.EffectiveText);

                SetRenderCharacter(ViewModel?.RenderCharacter);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(HeadgearDetailDialogModel.Name):
                        SetName(ViewModel?.Name);
                        break;
                    // The dialog has no thumbnail field, so thumbnail changes are accepted and
                    // ignored.
                    case nameof(HeadgearDetailDialogModel.Thumbnail):
                        break;
                    case nameof(HeadgearDetailDialogModel.Description):
                        SetDescription(ViewModel?.Description);
                        break;
                    case nameof(HeadgearDetailDialogModel.EffectiveText):
                        SetEffectiveText(ViewModel?.EffectiveText);
                        break;
                    case nameof(HeadgearDetailDialogModel.RenderCharacter):
                        SetRenderCharacter(ViewModel?.RenderCharacter);
                        break;
                    default:
                        break;
                }
            });

            // Fills the fields from a view model assigned before Start, so they are set even if no
            // change event follows.
            if (ViewModel is not null)
            {
                SetBindingThis(ViewModel);
                
                SetName(ViewModel?.Name);

                SetDescription(ViewModel?.Description);

                SetEffectiveText(ViewModel?.EffectiveText);

                SetRenderCharacter(ViewModel?.RenderCharacter);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            // These labels are fixed terms and do not come from the view model.
            _abilityLabelText.text = TermDefinition.Common.Ability;
            _equipButton.Label = TermDefinition.Common.Equipment;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;

            // Both handlers are registered in Disposables, so they are tied to the dialog rather
            // than to one data context; B closes with false and A closes with true.
            var gamePadController = this.GetDataBagValue<GamePadController>();
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(false));
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _equipButton, Disposables, () => Close(true));
        }
    }
}
