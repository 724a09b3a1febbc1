/*
 * Gives the player's equipped shield a temporary Durability ability of 100, announces it, and
 * plays a rise effect. With no shield equipped, the skill ends with no message or sound.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalNoEffectDowngradeEquippedShield : SkillBase
    {
        public SkillCrystalNoEffectDowngradeEquippedShield(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }


        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            // The sender is cast to Player without a check.
            var p = (Player)sender;
            var shield = p.EquippedShield;
            if (shield == null)
            {
                yield break;
            }
            var receivedAbility = new Ability(AbilityType.Durability, 100);
            // The ability is set as temporary and does not replace the shield's own abilities.
            shield.SetTemporaryAbility(receivedAbility);
            sys.Message(string.Format(TermDefinition.SkillCrystal.NoEffectDowngradeEquippedShieldFormat, shield.DisplayNameWithColor, receivedAbility.GetAbilityText(false).ToRichText(ColorConstants.BonusAbilityColor)));
            sys.Play(SoundEffects.EffectStatusRise);
            yield return SSEffect.Rise(p);
        }
    }

}
