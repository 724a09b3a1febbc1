/*
 * Shows a modal text-input dialog whose result is a string. The title and placeholder come from
 * the bound CommonInputDialogModel. The decide button closes the dialog with whatever is typed in
 * the field, and the close button calls Close with no argument. StartInternal runs the base start
 * first, then OnStart, which applies the model through SetBindingThis both for a model already
 * present and for one assigned later. It then plays the open sound and sets the button labels and
 * cancel sound.
 */
using GeneratedCommon.Tasks;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.UI.Controls;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using System;
using SystemAsync;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(CommonInputDialogModel))]
    public class CommonInputDialog : ResultDialogBase<string>, IDataContextType, IDialogUser, IComposite, IAudioConsumer
    {
        [SerializeField]
        Text _titleText = null;

        [SerializeField]
        InputField _inputField = null;

        [SerializeField] 
        CommonButton _closeButton = null;

        [SerializeField]
        CommonButton _decideButton = null;

        Type IDataContextType.DataContextType => typeof(CommonInputDialogModel);

        public CommonInputDialogModel ViewModel => (CommonInputDialogModel)DataContext;

        void SetBindingThis(CommonInputDialogModel value)
        {
            _titleText.text = value.TitleText;
            // DefaultText only fills the placeholder hint and is not copied into the field, so
            // deciding on an untouched field returns an empty string rather than DefaultText.
            _inputField.placeholder.GetComponent<Text>().text = value.DefaultText;

            // The decide subscription is kept in DataContextDisposables, grouped with this model's
            // binding rather than with the dialog's own subscriptions.
            DataContextDisposables.Add(_decideButton.Click.Subscribe(() =>
            {
                Close(_inputField.text);
            }));
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }
                SetBindingThis(ViewModel);
            });
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var propertyName = value.EventArgs.PropertyName;
                // No case does anything, so a property change never updates the view; the title
                // and placeholder stay as they were when SetBindingThis ran.
                switch (propertyName)
                {
                    case "TitleText":
                        break;
                    case "DefaultText":
                        break;
                    default:
                        break;
                }
            });

            // This applies a model that was already set before the subscription above, so the view
            // is bound even if DataContext never changes again.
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

            _decideButton.Label = TermDefinition.Common.Decide;

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _closeButton.Click.Subscribe(() => Close());
        }
    }
}
