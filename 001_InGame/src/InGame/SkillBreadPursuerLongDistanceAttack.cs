/*
 * A ranged enemy attack. The sender faces the target, and a gravity ball at 0.6 scale plays on the
 * target. At the ball's frame 50, random Value1–Value2 damage is dealt while the ball finishes and
 * fades and the sender resumes walking. Unlike the boss's gravity attack, no darkness reduction is
 * applied.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 遠距離攻撃。
    /// </summary>
    public class SkillBreadPursuerLongDistanceAttack : SkillBase
    {
        public SkillBreadPursuerLongDistanceAttack(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

        private IEnumerator WaitGravityBall(Enemy enemy, SSEffectObject effect)
        {
            yield return effect.WaitAnimation(-1);
            effect.SetAlpha(0.0f);
            enemy.PlayWalk(enemy.Dir, false);
        }

        private IEnumerator GravityAttack(Enemy sender, CharacterBase target, MainSystem sys)
        {
            sender.PlaySkill(sender.Toward(target));

            // The ball is disposed only after the damage and the fade-and-walk routine have both
            // finished.
            using (var effect = SSEffect.GetGravityBall(target.ActualPosition))
            {
                effect.SetScale(0.6f);
                effect.Play(-1, 0.0f);

                AudioConsumerExtensions.Play(sys, SoundEffects.EnemyGravityAttack);
                yield return effect.WaitAnimation(50);

                var damage = RandomRangeDamage(Value1, Value2, sys.Random);

                yield return sys.Parallel(
                    DamageFixed(target, damage, sender, sys),
                    WaitGravityBall(sender, effect));
            }
        }

        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
        {
            // Apply returns the GravityAttack iterator itself rather than wrapping it, so the
            // caller steps that coroutine directly.
            return GravityAttack(sender, target, sys);
        }
    }
}
