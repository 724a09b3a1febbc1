/*
 * Rerolls the bonus ability of an item the player chose, passing Value1, the game masters and the
 * random source to the item. It then shows the new ability and plays a joy pose.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalRedrawBonusAbility : SkillBase
    {
        public override SkillExecuteType SkillExecuteType
        {
            get { return global::InGame.SkillExecuteType.TargetSelection; }
        }
        public SkillCrystalRedrawBonusAbility(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, DungeonItem targetItem, MainSystem sys)
        {
            var player = (Player)sender;
            var greatSuccess = targetItem.RedrawBonusAbility(sys.Masters, Value1, sys.Random);
            // The great-success text fills its slot only when RedrawBonusAbility returns true;
            // otherwise an empty string is used. The ability shown is read after the reroll.
            sys.Message(string.Format(TermDefinition.SkillCrystal.RedrawBonusAbilityFormat, greatSuccess ? TermDefinition.SkillCrystal.RedrawBonusAbility_GreatSuccess : "", targetItem.DisplayNameWithColor, targetItem.BonusAbility.Ability.GetAbilityText(false).ToRichText(ColorConstants.BonusAbilityColor)));
            // The joy animation, then a one-second pause, then the return to the walk pose.
            yield return player.PlayOneShotJoy0();
            yield return new WaitForSeconds(1.0f);
            player.PlayWalk();
        }
    }
}
