/*
 * Shows the player's status in the dungeon as text lines and a portrait, all read from its model.
 * OnStart binds the model at start and again whenever the data context changes. Each binding
 * rewrites every text and replaces the portrait. StartInternal then plays the open sound, labels
 * the close button and binds B to close the dialog.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// The player's status: level, HP, power, satiety, attack and defence, experience, gold,
    /// turns, elapsed time and equipment, with the character's portrait. Closed with B.
    /// </summary>
    [DataContextType(typeof(DungeonCharacterStatusDialogModel))]
    public class DungeonCharacterStatusDialog : DialogBase, IDataContextType, IAudioConsumer
    {
        /// <summary>
        /// These references are set in the inspector; default! only quiets the null check, so each
        /// must be assigned there.
        /// </summary>
        [SerializeField] private Text _nameText = default!;
        [SerializeField] private GameObject _actorContainer = default!;
        [SerializeField] private Text _levelText = default!;
        [SerializeField] private Text _hpText = default!;
        [SerializeField] private Text _powerText = default!;
        [SerializeField] private Text _satietyText = default!;
        [SerializeField] private Text _attackText = default!;
        [SerializeField] private Text _defenceText = default!;
        [SerializeField] private Text _expText = default!;
        [SerializeField] private Text _goldText = default!;
        [SerializeField] private Text _turnCountText = default!;
        [SerializeField] private Text _elapsedTimeText = default!;
        [SerializeField] private Text _equipmentText = default!;
        [SerializeField] private CommonButton _closeButton = default!;

        /// <summary>
        /// The portrait made for the current model, kept so that the next binding can destroy it
        /// first.
        /// </summary>
        GameObject _actorObject;

        Type IDataContextType.DataContextType => typeof(DungeonCharacterStatusDialogModel);

        public DungeonCharacterStatusDialogModel ViewModel => (DungeonCharacterStatusDialogModel)DataContext;

        private void SetBindingThis(DungeonCharacterStatusDialogModel value)
        {
            _nameText.text = value.Name;
            _levelText.text = $"Lv {value.Level}";
            _hpText.text = $"HP {value.Hp}";
            _powerText.text = value.Power;
            _satietyText.text = value.Satiety;
            _attackText.text = $"{TermDefinition.Common.Attack} {value.Offense}";
            _defenceText.text = $"{TermDefinition.Common.Defence} {value.Defense}";
            // Example: Exp 120 and NextExp 150 read as the experience term followed by 120 / 150.
            _expText.text = $"{TermDefinition.Common.ExperiencePoint} {value.Exp} / {value.NextExp}";
            // The G suffix follows the formatted gold amount.
            _goldText.text = $"{value.Gold.ToSeparateString()} G";
            _turnCountText.text = $"{TermDefinition.Common.NumberOfTurns} {value.DungeonTurnCount}";
            _elapsedTimeText.text = $"{TermDefinition.Common.ElapsedTime} {value.ElapsedTime.FormatDigital()}";
            _equipmentText.text = value.Equipments;

            // Only one portrait is kept; the previous one goes before the next is made.
            if (_actorObject != null)
            {
                Destroy(_actorObject);
            }
            // With an empty path the container stays empty once the previous portrait has been
            // destroyed.
            if (!string.IsNullOrEmpty(value.ActorPath))
            {
                _actorObject = InGame.UnityUtils.CreateUIView(value.ActorPath, _actorContainer);
            }
        }

        private void OnStart()
        {
            // A null context leaves the last shown status on screen.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
            });

            // A model that was already set before start is bound here directly.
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
            // The close button plays the cancel sound, like the other dialogs' cancel buttons.
            _closeButton.Sound = SoundEffects.SystemCancel;

            var gamePad = this.GetDataBagValue<GamePadController>();
            // B is the only key bound; the binding lives in Disposables, so it is made once for
            // the dialog's life.
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
