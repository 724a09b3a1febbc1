/*
 * Runs the same three-tile sweep as SkillCrystalAttackFront3.Exec, with Value1 as the damage
 * percentage and Value2 as the effect type. It also gives each enemy struck an item-drop
 * probability change worth Value3.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalAttackFront3AndItemDropProbabilityBonus : SkillBase
    {
        public SkillCrystalAttackFront3AndItemDropProbabilityBonus(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        private float DamageFactor
        {
            get { return Value1/((float) 100); }
        }

        int EffectType
        {
            get { return Value2; }
        }

        int ItemDropProbabilityBonus
        {
            get { return Value3; }
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            // The direct attack calls this action with the enemy being struck. The status
            // parameters are Status.MaximumEffectiveTurns followed by the Value3 bonus.
            Action<Enemy> preActionOnHit = enemy =>
            {
                enemy.ApplyStatus(StatusType.ItemDropProbabilityChange,
                    new StatusParams(new [] { Status.MaximumEffectiveTurns, ItemDropProbabilityBonus}));
            };
            yield return SkillCrystalAttackFront3.Exec(sender, DamageFactor, EffectType, preActionOnHit, sys);
        }
    }
}
