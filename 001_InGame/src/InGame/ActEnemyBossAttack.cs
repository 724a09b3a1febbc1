/*
 * Plays a boss attack, asserted for quad-sized bosses only. One swing is played with an early
 * slash effect, followed by the hit or miss, shield reflection and the capture check. There is no
 * lunge here, so WaitAttack does not reset the position.
 */
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike;
using System.Collections;
using UnityEngine;

namespace InGame
{
    public class ActEnemyBossAttack : ActEnemyAttackBase
    {
        private bool _isKeep;

        public override bool IsKeepEvenIfActorDead
        {
            get { return _isKeep; }
        }

        public ActEnemyBossAttack(
            Enemy enemy,
            CharacterBase target,
            Loc targetLoc,
            DirectDamageResult damage)
            : base(enemy, target, targetLoc, damage)
        {
            Assert.IsTrue(enemy.IsBoss);
            Assert.IsTrue(enemy.IsQuad);
        }

        private IEnumerator WaitAttack()
        {
            yield return Actor.WaitAnimation();
            Actor.PlayWalk();
        }

        private IEnumerator StartAttack(MainSystem sys)
        {
            sys.Play(SoundEffects.EnemyAttackSwing);
            Actor.PlayAttack();
            while(Actor.IsAnimationRunning())
            {
                // The effect starts three frames before the hit frame, e.g. a hit frame of 10
                // starts it at frame 7. It runs as a separate coroutine that is not waited on, and
                // if the animation stops earlier no effect plays.
                if (Actor.AnimationFrameNoNow >= Enemy.AnimParams.AttackHitStartFrameNo - 3)
                {
                    sys.StartCoroutine(SSEffect.MaouSlash(Target.ActualPosition));
                    break;
                }
                yield return null;
            }
            // The polling loop leaves before the hit frame, so the hit frame is waited for again
            // here.
            yield return Actor.WaitAnimation(Enemy.AnimParams.AttackHitStartFrameNo);
            yield return sys.Parallel(IsHit ? HitAttack(Target, sys) : MissAttack(Target, true, sys), WaitAttack());
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Actor.TurnAround(Target);
            TurnAroundTargetIfNeeded(Target, Actor, sys);

            yield return StartAttack(sys);

            yield return ReflectDirectDamageIf(sys);
            yield return sys.OnCaptureEnemyIfExists(false);
            _isKeep = false;
        }
    }
}
