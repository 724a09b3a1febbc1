/*
 * Gives the sender direct-attack reflection. It wraps this skill's values in a new
 * SkillDirectAttackReflection with the same owner and runs it on the sender.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalDirectAttackReflection : SkillBase
    {
        public SkillCrystalDirectAttackReflection(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var skill = new SkillDirectAttackReflection(new Skill(SkillType.DirectAttackReflection, Values), Owner);
            yield return skill.Use(sender, sys);
        }
    }
}
