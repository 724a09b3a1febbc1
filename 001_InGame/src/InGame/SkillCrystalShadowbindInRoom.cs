/*
 * Shadow-binds each target chosen by the room-wide SkillApplyInRoom base. For each target it
 * builds a new SkillShadowbind from this skill's values and owner, and runs it on that target.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalShadowbindInRoom : SkillApplyInRoom
    {
        public SkillCrystalShadowbindInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var skillShadowbind = new SkillShadowbind(new Skill(SkillType.Shadowbind, Values), Owner);
            yield return skillShadowbind.Use(target, sys);
        }
    }
}
