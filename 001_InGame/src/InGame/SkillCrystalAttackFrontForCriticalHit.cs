/*
 * Makes the always-hit front attack also always critical at damage factor 1, by calling the bool
 * overload of SkillCrystalAttackFront.PlayerAlwaysHitAttack. The sender must be a player.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalAttackFrontForCriticalHit : SkillBase
    {
        public SkillCrystalAttackFrontForCriticalHit(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            yield return SkillCrystalAttackFront.PlayerAlwaysHitAttack((Player) sender, true, sys);
        }
    }
}
