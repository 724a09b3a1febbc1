/*
 * Puts each target chosen by the room-wide SkillApplyInRoom base into deep sleep. For each target
 * it builds a new SkillDeepSleep of type DeepSleep from this skill's values and owner, and runs it
 * on that target.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalDeepSleepInRoom : SkillApplyInRoom
    {
        public SkillCrystalDeepSleepInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var skillDeepSleep = new SkillDeepSleep(new Skill(SkillType.DeepSleep, Values), Owner);
            yield return skillDeepSleep.Use(target, sys);
        }
    }
}
