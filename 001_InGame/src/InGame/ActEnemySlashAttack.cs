/*
 * Plays an enemy's melee attack on a target. Run turns both sides and plays a stance motion for
 * the Kamae motion type. It then runs the swing in parallel with the base class's move-on-attack,
 * and finally applies reflected direct damage if there is any.
 */
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    /// <summary>
    /// 近接攻撃
    /// </summary>
    public class ActEnemySlashAttack : ActEnemyAttackBase
    {
        bool _isKeep;
        public override bool IsKeepEvenIfActorDead { get { return _isKeep; } }

        public ActEnemySlashAttack(Enemy enemy, CharacterBase target, Loc targetLoc, DirectDamageResult damage) : base(enemy, target, targetLoc, damage)
        {
            // The act is kept if its actor dies until the reflected damage step has finished.
            _isKeep = true;
        }

        IEnumerator WaitAttack()
        {
            yield return Actor.WaitAnimation(-1);

            // しばらく座標にズレが発生した時の対処（原因不明）
            Actor.Position = Actor.Loc.ToPosition();
            Actor.PlayWalk();
        }

        IEnumerator StartAttack(MainSystem sys)
        {
            sys.Play(SoundEffects.EnemyAttackSwing);

            Actor.PlaySlashAttack();
            // Hit or miss effects start at the enemy's configured hit frame, while WaitAttack
            // finishes the animation in parallel.
            yield return Actor.WaitAnimation(Enemy.AnimParams.AttackHitStartFrameNo);

            yield return sys.Parallel(
                IsHit ? HitAttack(Target, sys) : MissAttack(Target, false, sys),
                WaitAttack());
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Actor.TurnAround(Target);
            TurnAroundTargetIfNeeded(Target, Actor, sys);

            if (Enemy.AttackMotionType == EnemyAttackMotionType.Kamae)
            {
                yield return Actor.PlayOneShotKamae();
            }

            yield return sys.Parallel(
                StartAttack(sys),
                StartMoveOnAttack()
                );

            // 跳ね返り攻撃
            yield return ReflectDirectDamageIf(sys);

            _isKeep = false;
        }
    }
}
