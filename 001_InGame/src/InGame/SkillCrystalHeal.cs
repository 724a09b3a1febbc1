/*
 * Heals the sender by running a SkillCure of type Heal that carries this skill's values and owner.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalHeal : SkillBase
    {
        public SkillCrystalHeal(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var skillCure = new SkillCure(new Skill(SkillType.Heal, Values), Owner);
            yield return skillCure.Use(sender, sys);
        }
    }
}
