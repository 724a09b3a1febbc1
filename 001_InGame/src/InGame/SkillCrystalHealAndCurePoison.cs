/*
 * Heals the sender through SkillCure using this skill's values, and then removes poison.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalHealAndCurePoison : SkillBase
    {
        public SkillCrystalHealAndCurePoison(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var skillCure = new SkillCure(new Skill(SkillType.Heal, Values), Owner);
            yield return skillCure.Use(sender, sys);
            // The recovery message appears only when RemoveStatus reports that poison was actually
            // removed.
            if (sender.RemoveStatus(StatusType.Poison))
            {
                sys.Msg.RecoverStatus(StatusType.Poison);
            }
        }
    }
}
