/*
 * The boss's gravity attack. Apply turns the sender toward the target, starts the skill motion
 * and, from frame 20, runs the attack alongside a routine that returns the sender to walking when
 * the motion ends. The attack spawns a gravity ball on the target, waits until the ball's frame
 * 50, then deals random Value1–Value2 damage reduced by darkness resistance while the ball
 * finishes and fades. DarknessReduction is public so the dragon beam can apply the same reduction.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// プラチナドラゴンの必殺技攻撃。
    /// </summary>
    public class SkillBossSkillAttack : SkillBase
    {
        public SkillBossSkillAttack(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

        // ========================================================================

        private IEnumerator WaitSkillMotion(CharacterBase sender)
        {
            yield return sender.WaitAnimation(-1);
            sender.PlayWalk();
        }

        private IEnumerator WaitGravityBall(SSEffectObject effect)
        {
            yield return effect.WaitAnimation(-1);
            // The effect is made transparent once its animation ends, before the using block
            // disposes it.
            effect.SetAlpha(0.0f);
        }

        /// <summary>
        /// The resistance factor is the product of the target's darkness-resistance ability values,
        /// each divided by 100. With no such ability the factor falls back to 1.0 and the damage is
        /// unchanged.
        /// </summary>
        public static int DarknessReduction(CharacterBase target, int damage)
        {
            var be = target.GetAbilityProductValue(
                AbilityType.DarknessResistance, v => v / (float)100) ?? 1.0f;
            // Subtracts damage times (1 - resistance): damage 100 with 50% gives 50, and 120% gives
            // 120.
            return (int)(damage - damage * (1 - be));
        }

        private IEnumerator StartAttack(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            // The ball is disposed only after both the damage and its own fade have finished.
            using (var effect = SSEffect.GetGravityBall(target.ActualPosition))
            {
                effect.Play(-1, 0.0f);

                AudioConsumerExtensions.Play(sys, SoundEffects.EnemyGravityAttack);
                yield return effect.WaitAnimation(50);

                var damage = RandomRangeDamage(Value1, Value2, sys.Random);
                damage = DarknessReduction(target, damage);

                yield return sys.Parallel(
                    DamageFixed(target, damage, sender, sys),
                    WaitGravityBall(effect));
            }
        }

        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
        {
            sender.TurnAround(target);

            sender.PlaySkill(sender.Dir);
            yield return sender.WaitAnimation(20);

            yield return sys.Parallel(
                StartAttack(sender, target, sys),
                WaitSkillMotion(sender));
        }
    }
}
