/*
 * Confuses each target chosen by the room-wide SkillApplyInRoom base. For each target it builds a
 * new SkillConfusion of type ConfusionAlways from this skill's values and owner, and runs it on
 * that target.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalConfusionInRoom : SkillApplyInRoom
    {
        public SkillCrystalConfusionInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var skillConfusion = new SkillConfusion(new Skill(SkillType.ConfusionAlways, Values), Owner);
            yield return skillConfusion.Use(target, sys);
        }
    }
}
