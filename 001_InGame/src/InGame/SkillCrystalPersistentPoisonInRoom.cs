/*
 * Applies persistent poison to each target chosen by the room-wide SkillApplyInRoom base. For each
 * target it builds a new SkillPersistentPoison from this skill's values and owner, and runs it on
 * that target.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalPersistentPoisonInRoom : SkillApplyInRoom
    {
        public SkillCrystalPersistentPoisonInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var skillPersistentPoison = new SkillPersistentPoison(new Skill(SkillType.PersistentPoison, Values), Owner);
            yield return skillPersistentPoison.Use(target, sys);
        }
    }
}
