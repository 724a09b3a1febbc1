/*
 * Heals the sender through SkillCure using this skill's values. After the heal finishes, it
 * applies Proc.Elixir to the sender.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalHealHpAndElixir : SkillBase
    {
        public SkillCrystalHealHpAndElixir(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var skillCure = new SkillCure(new Skill(SkillType.Heal, Values), Owner);
            yield return skillCure.Use(sender, sys);
            yield return Proc.Elixir(sender, sys);
        }
    }
}
