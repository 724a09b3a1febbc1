/*
 * Adds a random number of uses to an item the player chose, capped by the dungeon setting
 * IncreaseUpperLimit. It then announces the amount added in the positive colour.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalIncreaseUsageCountForWand : SkillBase
    {
        public override SkillExecuteType SkillExecuteType
        {
            get { return global::InGame.SkillExecuteType.TargetSelection; }
        }

        public SkillCrystalIncreaseUsageCountForWand(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, DungeonItem targetItem, MainSystem sys)
        {
            var upperLimit = sys.DungeonSettingMaster.IncreaseUpperLimit;

            // The display name is captured before IncreaseValue changes the item.
            var targetItemName = targetItem.DisplayNameWithColor;
            // Value1 is raised to at least 1 as the lower bound of the roll.
            var increaseValue = Utils.RandomRange(Math.Max(1, Value1), Value2, sys.Random);
            // The increase is clamped to the room left below the limit. For example, a limit of
            // 10, an item value of 8 and a roll of 4 give 2.
            increaseValue = Math.Min(upperLimit - targetItem.Value, increaseValue);
            sys.Play(SoundEffects.EffectGoodness2);
            targetItem.IncreaseValue(increaseValue);
            sys.Message(string.Format(TermDefinition.SkillCrystal.IncreaseUsageCountForWandFormat, targetItemName, increaseValue.ToString().ToRichText(ColorConstants.PositiveColor)));
            yield return new WaitForSeconds(1.0f);
        }
    }
}
