/*
 * Shows a consent dialog that returns true when agree is pressed and false when close is pressed.
 * The model may supply a privacy-policy entry; when it does, SetBindingThis labels the policy
 * button with its title and opens its URL on click. StartInternal runs the base start, then binds
 * the model through OnStart, plays the open sound, and sets the fixed labels and description from
 * term definitions. The result buttons' subscriptions go into Disposables, while the policy
 * button's subscription goes into DataContextDisposables with the model binding.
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

namespace BrateVo.DotRike.Pages.Startup
{
    [DataContextType(typeof(GdprConsentRequestDialogModel))]
    public class GdprConsentRequestDialog : ResultDialogBase<bool>, IDataContextType, IAudioConsumer, IComposite
    {
        [SerializeField] 
        Text _descriptionText = null;

        [SerializeField]
        CommonButton _privacyPolicyButton = null;

        [SerializeField]
        CommonButton _closeButton = null;

        [SerializeField]
        CommonButton _agreeButton = null;

        Type IDataContextType.DataContextType => typeof(GdprConsentRequestDialogModel);

        public GdprConsentRequestDialogModel ViewModel => (GdprConsentRequestDialogModel)DataContext;

        void SetBindingThis(GdprConsentRequestDialogModel value)
        {
            // When no privacy-policy entry was found, the policy button gets no label from the
            // model and no click handler.
            if (value.PrivacyPolicy == null)
            {
                return;
            }

            _privacyPolicyButton.Label = value.PrivacyPolicy.Title;
            DataContextDisposables.Add(_privacyPolicyButton.Click.Subscribe(() =>
            {
                // The URL is read from the captured model each time the button is clicked, and
                // Application.OpenURL hands it to the platform to open.
                Application.OpenURL(value.PrivacyPolicy.Url);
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
                switch (propertyName)
                {
                    // Neither case does anything, so a later PrivacyPolicy change is not reflected
                    // in the button.
                    case "PrivacyPolicy":
                        break;
                    default:
                        break;
                }
            });

            // This binds a model that was set before start, in addition to any later context
            // change handled above.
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

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _agreeButton.Label = TermDefinition.GdprConsentRequestDialog.Agree;
            _descriptionText.text = TermDefinition.GdprConsentRequestDialog.Description;

            // Close(false) and Close(true) are the only places that set this dialog's bool result.
            Disposables.Add(_closeButton.Click.Subscribe(() => Close(false)));
            Disposables.Add(_agreeButton.Click.Subscribe(() => Close(true)));
        }
    }
}
