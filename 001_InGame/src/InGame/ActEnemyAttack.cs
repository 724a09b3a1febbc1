/*
 * Plays a regular enemy melee attack on one target. Run turns both sides to face each other and
 * rolls whether the skill's side effect applies. It then runs the swing animation alongside the
 * lunge from StartMoveOnAttack. At the hit frame, the hit or miss routine runs in parallel with
 * WaitAttack, which returns the actor to its tile; a hit with a side effect also plays the side
 * effect and then applies it. Shield reflection and the enemy capture check follow.
 */
using System.Collections;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class ActEnemyAttack : ActEnemyAttackBase
    {
        /// <summary>
        /// Set true by the constructor and false only after the last step of Run, so
        /// IsKeepEvenIfActorDead is true for the whole span of the attack.
        /// </summary>
        private bool _isKeep;

        public override bool IsKeepEvenIfActorDead
        {
            get { return _isKeep; }
        }

        public ActEnemyAttack(
            Enemy enemy,
            CharacterBase target,
            Loc targetLoc,
            DirectDamageResult damage)
            : base(enemy, target, targetLoc, damage)
        {
            _isKeep = true;
        }

        private IEnumerator WaitAttack()
        {
            yield return Actor.WaitAnimation();
            // The lunge from StartMoveOnAttack leaves the actor off its tile, so the position is
            // snapped back to the tile once the animation ends.
            Actor.Position = Actor.Loc.ToPosition();
            Actor.PlayWalk();
        }

        private IEnumerator HitAttackAndBack(CharacterBase target, MainSystem sys)
        {
            yield return sys.Parallel(HitAttack(target, sys), WaitAttack());
        }

        private IEnumerator MissAttackAndBack(CharacterBase target, MainSystem sys)
        {
            yield return sys.Parallel(MissAttack(target, false, sys), WaitAttack());
        }

        private IEnumerator StartAttack(bool isApplySideEffect, MainSystem sys)
        {
            sys.Play(SoundEffects.EnemyAttackSwing);
            Actor.PlayAttack();
            yield return Actor.WaitAnimation(Enemy.AnimParams.AttackHitStartFrameNo);
            if (IsHit)
            {
                if (isApplySideEffect)
                {
                    yield return sys.Parallel(HitAttackAndBack(Target, sys), Enemy.Skill.PlaySideEffect(Target, sys)); // ダメージ -> 副作用攻撃 の流れではどちらかが死亡するとどちらか一方が処理できなくなる。これにより回復により生存して副作用を受けないケースに完全には対応できていない。
                    yield return Enemy.Skill.ApplySideEffect(Target, sys);
                }
                else
                    yield return HitAttackAndBack(Target, sys);
            }
            else
                yield return MissAttackAndBack(Target, sys);
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Actor.TurnAround(Target);
            TurnAroundTargetIfNeeded(Target, Actor, sys);

            // Decided once, before any animation, so the random roll is made a single time per
            // attack.
            var isApplySideEffect = NeedsApplySideEffect(sys.Random);
            yield return sys.Parallel(StartAttack(isApplySideEffect, sys), StartMoveOnAttack());

            yield return ReflectDirectDamageIf(sys);
            yield return sys.OnCaptureEnemyIfExists(false);
            _isKeep = false;
        }
    }
}
