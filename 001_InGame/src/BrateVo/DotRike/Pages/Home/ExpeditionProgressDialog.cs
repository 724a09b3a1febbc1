/*
 * Shows a running expedition: its name, the time left, and a character sprite rendered into a raw
 * image. StartInternal looks up the render view transform and clears any previous character. It
 * then calls OnStart, which binds the model and follows its ReminderTime and ExpeditionName
 * changes. The complete button closes with true and the close button closes without a result, and
 * destroying the dialog disposes the character.
 */
using System;
using System.Reactive.Linq;
using InGame;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon.Tasks;
using BrateVo.DotRike.ResourceModel;
using UniRx;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ExpeditionProgressDialogModel))]
    public class ExpeditionProgressDialog : ResultDialogBase<bool>
    {
        [SerializeField] private Text _titleText = default;
        [SerializeField] private RawImage _characterRenderRawImage = default;
        [SerializeField] private Text _descriptionText = default;
        [SerializeField] private Text _remainderTimeText = default;
        [SerializeField] private CommonButton _closeButton = default;
        [SerializeField] private CommonButton _completeButton = default;

        private Transform _spriteStudioView;
        private SSCharacter _character;

        public ExpeditionProgressDialogModel ViewModel => (ExpeditionProgressDialogModel)DataContext;

        void SetBindingThis(ExpeditionProgressDialogModel value)
        {
            CreateCharacter(value.ExpeditionCharacter);
        }

        void SetReminderTime(TimeSpan value)
        {
            // A negative time leaves the text at its last non-negative value. Once the time is
            // below zero, an active complete button is deactivated, and nothing in this class
            // turns it back on.
            if (value >= TimeSpan.Zero)
            {
                _remainderTimeText.text = string.Format(TermDefinition.ExpeditionProgressDialog.RemainderTimeFormat, value.Format());
            }
            if (_completeButton.gameObject.activeInHierarchy && value < TimeSpan.Zero)
            {
                _completeButton.gameObject.SetActive(false);
            }
        }
        void SetExpeditionName(string value)
        {
            _titleText.text = value;
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
                SetReminderTime(ViewModel?.ReminderTime ?? default);
                SetExpeditionName(ViewModel?.ExpeditionName);
            });
            SourcePropertyChangedEvent.Subscribe(e =>
            {
                string propertyName = e.EventArgs.PropertyName;
                switch (propertyName)
                {
                    // ReminderTime is the value the model refreshes once a second, so this case
                    // drives the countdown text.
                    case nameof(ViewModel.ReminderTime):
                        SetReminderTime(ViewModel?.ReminderTime ?? default);
                        break;
                    case nameof(ViewModel.ExpeditionName):
                        SetExpeditionName(ViewModel?.ExpeditionName);
                        break;
                    // A character change is not acted on, and the sprite is rebuilt only when the
                    // data context is set.
                    case nameof(ViewModel.ExpeditionCharacter):
                        break;
                }
            });
            // Covers a context assigned before Start, while later ones arrive through
            // DataContextChanged.
            if (ViewModel == null) return;
            SetBindingThis(ViewModel);
            SetReminderTime(ViewModel?.ReminderTime ?? default);
            SetExpeditionName(ViewModel?.ExpeditionName);
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            // The character is placed under this view transform, so the lookup must come before
            // any character is created here; a character left from before is hidden and disposed.
            _spriteStudioView = this.GetDataBagValue<Transform>("SpriteStudioRenderTextureCameraView");
            HideCharacter();
            OnStart();

            _descriptionText.text = TermDefinition.ExpeditionProgressDialog.Description;
            _completeButton.Label = TermDefinition.ExpeditionProgressDialog.Complete;
            var gamePadController = this.GetDataBagValue<GamePadController>();
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _completeButton, Disposables, () => Close(true));

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
        /// <summary>
        /// Replaces the character. The old one is hidden and disposed and the raw image is hidden.
        /// The new sprite is then created under the render view, placed at the view's position at
        /// unit scale, and set walking upward.
        /// </summary>
        private void CreateCharacter(ExpeditionCharacter expeditionCharacter)
        {
            HideCharacter();
            _characterRenderRawImage.gameObject.SetActive(false);
            var imageId = 0;
            CharacterType type = CharacterType.HomeNpc;

            // Picks the sprite and type. MyCharacter uses the master's ImageId as a home player,
            // NoviceW uses image 0 and NockW uses image 1 as home NPCs, and any other value keeps
            // the defaults of image 0 and home NPC.
            switch (expeditionCharacter.CharacterType)
            {
                case ExpeditionCharacterType.MyCharacter:
                    imageId = expeditionCharacter.CharacterMaster.ImageId;
                    type = CharacterType.HomePlayer;
                    break;
                case ExpeditionCharacterType.NoviceW:
                    imageId = 0;
                    type = CharacterType.HomeNpc;
                    break;
                case ExpeditionCharacterType.NockW:
                    imageId = 1;
                    type = CharacterType.HomeNpc;
                    break;
            }

            _character = SSCharacter.Create(type, imageId, _spriteStudioView);
            _character.UpdatePosition(_spriteStudioView.position);
            _character.UpdateScale(Vector3.one);
            _character.PlayWalk(Dir.UP, 1.0f, false);
            // Waits one frame before removing a player sprite's weapon and shield and before
            // showing the raw image. The callback reads _character, so it acts on whichever
            // character is current at that frame.
            WelneLio.TaskHelper.DelayFrame(1).OnSuccess(() =>
            {
                if(type == CharacterType.HomePlayer)
                {
                    _character.RemoveWeapon();
                    _character.RemoveShield();
                }
                _characterRenderRawImage.gameObject.SetActive(true);
            }).FireAndForget();
        }

        protected override void OnDestroyInternal()
        {
            // Disposes the character before the base teardown so the sprite does not outlive the
            // dialog.
            HideCharacter();
            base.OnDestroyInternal();
        }
        /// <summary>
        /// Does nothing when no character has been created yet.
        /// </summary>
        private void HideCharacter()
        {
            if (_character != null)
            {
                _character.Visible = false;
                _character.Dispose();
            }
        }
    }
}
