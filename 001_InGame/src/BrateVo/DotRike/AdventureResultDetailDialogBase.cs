/*
 * Holds the shared layout for the adventure-result detail dialogs: a title, a description, one
 * label/value row per statistic, the character render view and a row of trophy toggles. Derived
 * dialogs call Initialize once at start to play the open sound and set the title. They call
 * UpdateAdventureResult whenever a model is bound; it rewrites every row from the model's
 * AdventureResult and from fields derived in the model, then sets the trophy display. The rows are
 * Text pairs wired in the inspector, so each one must be assigned on the prefab for these writes
 * to reach the screen.
 */
using System;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.UI;
using BrateVo.Drama;
using WelneLio.UI.Controls;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The result type parameter is AdventureResultDetailDialogResult; the interactive dialog
    /// passes its Close and Replay values to Close.
    /// </summary>
    public class AdventureResultDetailDialogBase : ResultDialogBase<AdventureResultDetailDialogResult>, IAudioConsumer, IComposite, IDialogUser
    {
        [SerializeField]
        Text _titleText;
        [SerializeField]
        Text _descriptionText;
        /// <summary>
        /// Protected so derived dialogs can hand it the model's render view model.
        /// </summary>
        [SerializeField]
        protected RenderCharacterView _characterRenderView;
        [SerializeField]
        ResultProperty _level;
        [SerializeField]
        ResultProperty _hp;
        [SerializeField]
        ResultProperty _power;
        [SerializeField]
        ResultProperty _exp;
        [SerializeField]
        ResultProperty _gold;
        [SerializeField]
        ResultProperty _weapon;
        [SerializeField]
        ResultProperty _shield;
        [SerializeField]
        ResultProperty _accessory;
        [SerializeField]
        ResultProperty _headgear;
        [SerializeField]
        ResultProperty _turn;
        [SerializeField]
        ResultProperty _time;
        [SerializeField]
        ResultProperty _score;
        [SerializeField]
        protected ResultProperty _floor;
        [SerializeField]
        ResultProperty _boostAbility;
        /// <summary>
        /// Protected so AdventureResultDetailDialog can subscribe to its click; SetTrophyIcon here
        /// sets its visibility.
        /// </summary>
        [SerializeField]
        protected CommonButton _trophyIconButton;
        /// <summary>
        /// Read by position: SetTrophyIcon uses indexes 0 through 7, so the array needs at least
        /// eight toggles in the flag order used there.
        /// </summary>
        [SerializeField]
        CommonToggle[] _trophyIconToggles;
        #region Structs

        /// <summary>
        /// One label/value row; it is serializable so each row's two Text fields can be set in the
        /// inspector.
        /// </summary>
        [Serializable]
        protected struct ResultProperty
        {
            [SerializeField]
            Text _label;
            [SerializeField]
            Text _value;

            #region Components
            public Text Label
            {
                get => _label;
                set => _label = value;
            }

            public Text Value
            {
                get => _value;
                set => _value = value;
            }
            #endregion
        }

        #endregion

        protected void Initialize()
        {
            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.AdventureResultDetailDialog.Title;
        }

        /// <summary>
        /// Takes the base model so the interactive and replay detail dialogs can share it; besides
        /// the result, it reads StartFloor and BoostAbilityText, which the model computes.
        /// </summary>
        protected void UpdateAdventureResult(AdventureResultDetailDialogModelBase value)
        {
            var result = value.AdventureResult;

            _descriptionText.text = result.ResultContent;
            _level.Label.text = TermDefinition.AdventureResultDetailDialog.Level;
            _level.Value.text = result.Level.ToString();
            _hp.Label.text = TermDefinition.AdventureResultDetailDialog.HP;
            _hp.Value.text = result.MaxHp.ToString();
            _power.Label.text = TermDefinition.AdventureResultDetailDialog.Power;
            // PowerFormat receives Power and MaxPower as its two arguments.
            _power.Value.text = string.Format(TermDefinition.AdventureResultDetailDialog.PowerFormat, result.Power, result.MaxPower);
            _exp.Label.text = TermDefinition.Common.ExperiencePoint;
            _exp.Value.text = result.Exp.ToString();
            _gold.Label.text = TermDefinition.AdventureResultDetailDialog.AcquiredGold;
            _gold.Value.text = result.Gold.ToString();
            _weapon.Label.text = TermDefinition.AdventureResultDetailDialog.Weapon;
            // Missing equipment shows the None term instead of a name.
            _weapon.Value.text = result.Weapon == null ? TermDefinition.Common.None : result.Weapon.GetDisplayName();
            _shield.Label.text = TermDefinition.AdventureResultDetailDialog.Shield;
            _shield.Value.text = result.Shield == null ? TermDefinition.Common.None : result.Shield.GetDisplayName();
            _accessory.Label.text = TermDefinition.AdventureResultDetailDialog.Accessory;
            _accessory.Value.text = result.Accessory == null ? TermDefinition.Common.None : result.Accessory.GetDisplayName();
            _headgear.Label.text = TermDefinition.Common.Headgear;
            // Headgear is tested with HasValue, but the displayed name comes from
            // HeadgearItemMaster.
            _headgear.Value.text = result.Headgear.HasValue ? result.HeadgearItemMaster.GetDisplayName() : TermDefinition.Common.None;
            _turn.Label.text = TermDefinition.Common.NumberOfTurns;
            _turn.Value.text = result.ElapsedTurns.ToString();
            _time.Label.text = TermDefinition.Common.ElapsedTime;
            // Seconds become a TimeSpan before formatting; for example, 125 becomes 2 minutes 5
            // seconds before FormatDigital formats it.
            _time.Value.text = TimeSpan.FromSeconds(result.ElapsedSeconds).FormatDigital();
            _score.Label.text = TermDefinition.Common.Score;
            _score.Value.text = result.Score.ToString();
            _floor.Label.text = TermDefinition.AdventureResultDetailDialog.StartFloor;
            var checkpointText = $" ({TermDefinition.Common.Checkpoint})";
            // For example, StartFloor 5 with IsStartFromCheckpoint gives 5F followed by the
            // checkpoint term in parentheses; without the flag the suffix is empty.
            _floor.Value.text = $"{value.StartFloor}F{(result.IsStartFromCheckpoint ? checkpointText : "")}";
            _boostAbility.Label.text = TermDefinition.Common.Boost;
            _boostAbility.Value.text = value.BoostAbilityText;
            SetTrophyIcon(result.Sealed);
        }

        void SetTrophyIcon(SealType? type)
        {
            // The button shows only when a seal exists; with no seal the toggles are not touched
            // and keep their previous state.
            _trophyIconButton.gameObject.SetActive(type is not null);
            if (type is {} x)
            {
                
                // Each toggle mirrors one flag on its own, so several can be on together.
                _trophyIconToggles[0].IsOn = x.HasFlag(SealType.FirstClear);
                _trophyIconToggles[1].IsOn = x.HasFlag(SealType.FullBoost);
                _trophyIconToggles[2].IsOn = x.HasFlag(SealType.RaiseDungon);
                _trophyIconToggles[3].IsOn = x.HasFlag(SealType.NotDamageClear);
                _trophyIconToggles[4].IsOn = x.HasFlag(SealType.NoHealClear);
                _trophyIconToggles[5].IsOn = x.HasFlag(SealType.ClearInTenTurn);
                _trophyIconToggles[6].IsOn = x.HasFlag(SealType.ClearInFiveTurn);
                _trophyIconToggles[7].IsOn = x.HasFlag(SealType.ClearInThreeTurn);
            }
        }
    }
}
