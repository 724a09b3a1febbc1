/*
 * Shows the player's data-privacy opt-out state and lets them open the data-privacy page or a
 * privacy-policy page. When the dialog starts, StartAsync asks DataPrivacy for the opt-out flag
 * and writes a formatted description into the text field. The A-button action fetches the privacy
 * URL and opens it, then fetches the flag again so the description can change after the player
 * returns. Bindings tied to the view model are set when the dialog starts and again whenever the
 * data context changes, and each set is owned by DataContextDisposables. The B-button close
 * binding uses Disposables, so it outlasts context changes.
 */
using System;
using TaskNavigation.Navigatables.Dialogs;
using TaskNavigation.Navigation;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.ResourceModel;

namespace BrateVo.DotRike.Pages.Startup
{
    [DataContextType(typeof(OptOutDialogModel))]
    public class OptOutDialog : ResultDialogBase<bool>
    {
        [SerializeField] Text _descriptionText;
        [SerializeField] CommonButton _privacyPolicyButton;
        [SerializeField] CommonButton _closeButton;
        [SerializeField] CommonButton _optOutButton;
        /// <summary>
        /// A direct cast: this is null when there is no context, and it throws if the context is of
        /// another type.
        /// </summary>
        public OptOutDialogModel ViewModel => (OptOutDialogModel)DataContext;

        /// <summary>
        /// Called once for each non-null context. Because the bindings are registered with
        /// DataContextDisposables, they belong to the context they were made for.
        /// </summary>
        void SetBindingThis(OptOutDialogModel value)
        {
            GamePadController gamePad = this.GetDataBagValue<GamePadController>();
            // The status refresh runs only after the URL step succeeds, which is after the page
            // opened or after the error dialog was dismissed, so the description shows any change
            // made on the page.
            gamePad.ClickButtonDown(GamePadController.ButtonType.A, _optOutButton, DataContextDisposables,
                () => OpenDataURLAsync(NavigationToken).OnSuccessWithTask(() => GetOptOutStatusAsync(NavigationToken)).FireAndForget());
            // The privacy-policy button is wired only when the model carries a policy; otherwise
            // its label and Y binding are left untouched.
            if (value.PrivacyPolicy != null)
            {
                _privacyPolicyButton.Label = value.PrivacyPolicy.Title;
                gamePad.ClickButtonDown(GamePadController.ButtonType.Y, _privacyPolicyButton, DataContextDisposables,
                    () => Application.OpenURL(value.PrivacyPolicy.Url));
            }
        }

        void OnStart()
        {
            // Rebinds whenever the context is replaced. A null context is skipped rather than
            // bound.
            this.DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }
                SetBindingThis(ViewModel);
            });
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(ViewModel.PrivacyPolicy):
                        break;
                    default:
                        break;
                }
            });
            // Covers a context that was assigned before the subscription above existed.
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
            _optOutButton.Label = TermDefinition.OptOutDialog.OptOut;

            GamePadController gamePad = this.GetDataBagValue<GamePadController>();
            // Close is bound in StartInternal with Disposables, so it is set up once per start
            // rather than once per context.
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables,
                 () => Close());
        }

        protected override Task StartAsync(CancellationToken ct)
        {
            // The bool result is dropped; starting only needs the description to be filled in.
            return GetOptOutStatusAsync(ct);
        }
        Task OpenDataURLAsync(CancellationToken ct)
        {
            // Wraps the callback-based DataPrivacy call in a Task that completes with null on
            // success, or once the error dialog finishes.
            var tcs = new TaskCompletionSource<object>();
            // Cancelling the token cancels the task. Because the Try* setters are used, a callback
            // that arrives after cancellation has no effect.
            ct.Register(() => tcs.TrySetCanceled());

            Action<string> onSuccess = url =>
            {
                Application.OpenURL(url);
                tcs.TrySetResult(null);
            };
            Action<string> onError = reason =>
            {
                this.GetDialogGroup().ShowAsync($"Failed to get data privacy page URL: {reason}", ct)
                    .OnSuccess(() => tcs.TrySetResult(null))
                    .FireAndForget();
            };
            // Exactly one of onSuccess or onError is expected to finish the task.
            DataPrivacy.FetchPrivacyUrl(onSuccess, onError);

            return tcs.Task;
        }

        Task<bool> GetOptOutStatusAsync(CancellationToken ct)
        {
            // The same bridging pattern as OpenDataURLAsync, but the task carries the opt-out
            // flag.
            var tcs = new TaskCompletionSource<bool>();
            ct.Register(() => tcs.TrySetCanceled());

            Action<bool> onSuccess = optOut =>
            {
                tcs.TrySetResult(optOut);
                // The description is chosen from the flag, so it reads differently for the
                // opted-out and opted-in states.
                _descriptionText.text = TermExtensions.Format(optOut, TermDefinition.OptOutDialog.DescriptionFormat);
            };
            // Only a success callback is passed, so this task ends either with the fetched flag or
            // through cancellation.
            DataPrivacy.FetchOptOutStatus(onSuccess);

            return tcs.Task;
        }
    }
}
