/*
 * Shows the full detail of one stored adventure result and lets the player close it, replay it or
 * toggle its protected flag, mostly through gamepad-mapped buttons. StartInternal first subscribes
 * to data-context changes, then fills the shared layout from the base class and sets button
 * labels. Whenever a model is present, SetBindingThis wires the B, X and Y buttons and the trophy
 * button, then pushes the result into the view. The protect state lives in the model and in
 * ranking storage, and the button is redrawn only after storage accepts a change. Closing returns
 * either Close or Replay as the dialog result.
 */
using System;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.Pages.Home;
using System.Collections;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.UI;
using BrateVo.Drama;
using WelneLio;
using WelneLio.UI.Controls;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon.Tasks;
using TaskNavigation.Navigatables.Dialogs;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The attribute and the explicit DataContextType member both name the same model type, so the
    /// two must change together.
    /// </summary>
    [WelneLio.DataContextType(typeof(AdventureResultDetailDialogModel))]
    public class AdventureResultDetailDialog : AdventureResultDetailDialogBase, WelneLio.IDataContextType, IDialogUser, IComposite
    {
        [SerializeField]
        CommonButton _protectButton;
        [SerializeField]
        CommonButton _closeButton;
        [SerializeField]
        CommonButton _replayButton;
        #region Components

        Type WelneLio.IDataContextType.DataContextType { get { return typeof(AdventureResultDetailDialogModel); } }

        /// <summary>
        /// Casts DataContext on every read, so it is null when no context is set and throws if a
        /// context of another type is set.
        /// </summary>
        public new AdventureResultDetailDialogModel ViewModel => (AdventureResultDetailDialogModel)DataContext;

        #endregion

        #region Bind
        void SetBindingThis(AdventureResultDetailDialogModel value)
        {
            // Each binding below is registered with DataContextDisposables, unlike the lap record
            // dialog, which registers its close binding with Disposables.
            var gamePadController = this.GetDataBagValue<GamePadController>();
            
            gamePadController.ClickButtonDown(
                GamePadController.ButtonType.B,
                _closeButton,
                DataContextDisposables,
                () =>
                {
                    Close(AdventureResultDetailDialogResult.Close);
                });

            // One-time dungeons hide the replay button, but its X binding is still registered
            // below.
            _replayButton.gameObject.SetActive(!value.IsOneTimeDungeon);
            
            gamePadController.ClickButtonDown(
                GamePadController.ButtonType.X,
                _replayButton,
                DataContextDisposables,
                () =>
                {
                    // Replay runs as a coroutine because the invalid-data path waits on a warning
                    // dialog; the dialog closes only after validation passes.
                    WelneLio.TaskHelper.StartCoroutine(OnReplayButtonIterator(value), null);
                });

            // Draws the protect button once at bind time; after that, only the Y handler redraws
            // it.
            UpdateProtectButton(value);

            gamePadController.ClickButtonDown(
                GamePadController.ButtonType.Y,
                _protectButton,
                DataContextDisposables,
                () =>
                {
                    // Requests the opposite of the current flag, so an unprotected result asks for
                    // true; on success the model has already set IsProtected, and the relabel
                    // shows Protected.
                    if (value.TrySetProtect(!value.AdventureResult.IsProtected))
                    {
                        UpdateProtectButton(value);
                    }
                    else
                    {
                        // When storage refuses the change, the flag and label stay as they were
                        // and a limit warning is shown without being awaited.
                        this.GetDialogGroup().ShowAsync(TermDefinition.AdventureResultDetailDialog.WarnProtectLimit).FireAndForget();
                    }
                });

            // The click is subscribed only for results that carry a seal; SetTrophyIcon in the
            // base class also hides the button when Sealed is null.
            if (value.AdventureResult.Sealed is {})
            {
                DataContextDisposables.Add(_trophyIconButton.Click.Subscribe(() =>
                {
                    var x = this.GetDataBagValue<DialogModelFactory>().CreateSealedDetail(value.AdventureResult.Sealed.Value);
                    this.GetDialogGroup().ShowAsync(x).FireAndForget();
                }));
            }

            UpdateAdventureResult(value);
        }
        void SetCharacterRenderViewModel(RenderCharacterViewModel value)
        {
            _characterRenderView.DataContext = value;
        }
        #endregion

        #region Start

        /// <summary>
        /// Subscribes before the direct bind so that a later context change rebinds too; a model
        /// that is already set is bound at once below.
        /// </summary>
        void OnStart()
        {
            DataContextChanged
                .Subscribe(dc =>
                {
                    if (ViewModel == null) return;

                    SetBindingThis(ViewModel);
                    SetCharacterRenderViewModel(ViewModel?.CharacterRenderViewModel);
                });
            
            SourcePropertyChangedEvent
                .Subscribe(value =>
                {
                    // Only a new render view model is re-applied; the other listed names fall
                    // through with no action, so changes to them do not refresh the rows.
                    switch (value.EventArgs.PropertyName)
                    {
                        case nameof(ViewModel.ProtectButtonEnabled):
                        case nameof(ViewModel.AdventureResult):
                        case nameof(ViewModel.IsOneTimeDungeon):
                        case nameof(ViewModel.StartFloor):
                        case nameof(ViewModel.DeathReason):
                            break;
                        case nameof(ViewModel.CharacterRenderViewModel):
                            SetCharacterRenderViewModel(ViewModel?.CharacterRenderViewModel);
                            break;
                        default:
                            break;
                    }
                });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetCharacterRenderViewModel(ViewModel?.CharacterRenderViewModel);
            }
        }

        #endregion

        
        /// <summary>
        /// Hides the ad banner while the dialog exists; OnDestroyInternal pops it again, so the
        /// push and pop stay paired for each instance.
        /// </summary>
        protected override void AwakeInternal()
        {
            base.AwakeInternal();
            this.GetDataBagValue<AdManager>().PushAndHideAdBanner();
        }

        protected override void OnDestroyInternal()
        {
            base.OnDestroyInternal();
            this.GetDataBagValue<AdManager>().PopAndShowAdBanner();
        }

        /// <summary>
        /// Subscriptions and binding run first, then Initialize plays the open sound and sets the
        /// title, and button labels and sounds are set last.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            Initialize();
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;
            _replayButton.Label = TermDefinition.AdventureResultDetailDialog.Replay;
            _replayButton.Sound = ResourceModel.SoundEffects.SystemOk;
        }

        /// <summary>
        /// The label follows IsProtected, and visibility follows ProtectButtonEnabled, which is
        /// fixed when the model is constructed.
        /// </summary>
        void UpdateProtectButton(AdventureResultDetailDialogModel vm)
        {
            _protectButton.Label = vm.AdventureResult.IsProtected
                ? TermDefinition.AdventureResultDetailDialog.Protected
                : TermDefinition.AdventureResultDetailDialog.Protect;
            _protectButton.gameObject.SetActive(vm.ProtectButtonEnabled);
        }

        IEnumerator OnReplayButtonIterator(AdventureResultDetailDialogModel value)
        {
            // If the stored result fails replay validation, the warning is shown and awaited, and
            // the dialog stays open.
            if (!value.ValidateAdventureResult().Ok)
            {
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.AdventureResultDetailDialog.ReplayDataFormatIsOld);
                yield break;
            }

            Close(AdventureResultDetailDialogResult.Replay);
        }
    }
}
