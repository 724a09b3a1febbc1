/*
 * Applies the elixir through a SkillElixir built with null values. After it finishes, the skill
 * restores satiety by the sender's MaxSatiety.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalSatisfiedAndElixir : SkillBase
    {

        public SkillCrystalSatisfiedAndElixir(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var skillElixir = new SkillElixir(new Skill(SkillType.Elixir, null), Owner);
            yield return skillElixir.Use(sender, sys);
            SkillBread.RecoverySatiety(sender, sys, sender.MaxSatiety);
        }
    }
}
