/*
 * Shoots a fire-attribute fireball that passes through every enemy ahead up to the wall. The
 * flight animation plays first, and then the enemies are hit one after another.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalFireballThrough : SkillBase
    {
        public SkillCrystalFireballThrough(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override SkillDamageAttribute DamageAttributes
        {
            get { return SkillDamageAttribute.Fire; }
        }

        private Func<CharacterBase, IEnumerator> MakeProcDamageFunc(CharacterBase sender, int damage, MainSystem sys)
        {
            return aTarget =>  DamageFixed(aTarget, damage, sender, sys, true);
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player) sender;

            yield return new ProcFireball().ShootThroughAnimation(player, sys);
            // Enemies are collected only after the flight animation finishes, from the player's
            // location and direction at that time.
            var enemies = sys.CollectFrontEnemyThroughToWall(player.Loc, player.Dir);
            foreach (var enemy in enemies)
            {
                // Damage is rolled separately for each enemy, so each one can take a different
                // amount between Value1 and Value2.
                var damage = RandomRangeDamage(Value1, Value2, sys.Random);
                // Hits run in sequence, and each hit finishes before the next enemy is struck.
                yield return new ProcFireball().Hit(player, enemy, MakeProcDamageFunc(sender, damage, sys), sys);
            }
        }
    }
}
