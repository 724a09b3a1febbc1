/*
 * Shoots an ice-attribute ball in the player's facing direction. Damage is rolled once between
 * Value1 and Value2 before the shot, and whatever the ball hits takes it as fixed damage.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalIceFront : SkillBase
    {
        public SkillCrystalIceFront(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override SkillDamageAttribute DamageAttributes
        {
            get { return SkillDamageAttribute.Ice; }
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player)sender;

            var damage = RandomRangeDamage(Value1, Value2, sys.Random);
            // The lambda captures the damage rolled above, so the amount is decided before the
            // ball flies.
            Func<CharacterBase, IEnumerator> procDamageFunc = aTarget =>  DamageFixed(aTarget, damage, sender, sys, true);
            yield return new ProcIceball().Shoot(player, player.Dir, procDamageFunc, sys);
        }
    }
}
