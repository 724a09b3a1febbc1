/*
 * Heals the sender through SkillCure using this skill's values. It then warps the sender, and the
 * warp starts only after the heal coroutine finishes.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalHealAndWarp : SkillBase
    {
        public SkillCrystalHealAndWarp(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var skillCure = new SkillCure(new Skill(SkillType.Heal, Values), Owner);
            yield return skillCure.Use(sender, sys);
            yield return sys.Warp(sender);
        }
    }
}
