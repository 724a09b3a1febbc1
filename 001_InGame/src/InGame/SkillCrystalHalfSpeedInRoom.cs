/*
 * Halves the speed of each target chosen by the room-wide SkillApplyInRoom base. For each target
 * it builds a new SkillHalfSpeed of type HalfSpeed from this skill's values and owner, and runs it
 * on that target.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalHalfSpeedInRoom : SkillApplyInRoom
    {
        public SkillCrystalHalfSpeedInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var skillHalfSpeed = new SkillHalfSpeed(new Skill(SkillType.HalfSpeed, Values), Owner);
            yield return skillHalfSpeed.Use(target, sys);
        }
    }
}
