/*
 * Heals the sender and then restores satiety. Only Value1 is passed to SkillCure as the heal
 * amount. Once the heal finishes, Value2 is given to SkillBread.RecoverySatiety.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalHealHpAndSatiety : SkillBase
    {
        public SkillCrystalHealHpAndSatiety(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var hpRecovery = Value1;
            var skillCure = new SkillCure(new Skill(SkillType.Heal, new[] {hpRecovery}), Owner);
            yield return skillCure.Use(sender, sys);

            var recoverySatiety = Value2;
            SkillBread.RecoverySatiety(sender, sys, recoverySatiety);
        }
    }
}
