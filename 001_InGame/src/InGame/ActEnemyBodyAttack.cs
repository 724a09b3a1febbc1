/*
 * Plays an enemy body attack. Run rolls the side effect, then hands ProcEnemyBodyAttack.Run either
 * a hit routine or a miss routine, chosen by IsHit. A hit with a side effect plays the damage and
 * the side effect animation together before applying the side effect. Damage reflection follows,
 * and _isKeep stays true until the end of Run.
 */
using System.Collections;

namespace InGame
{
    public class ActEnemyBodyAttack : ActEnemyAttackBase
    {
        private bool _isKeep;

        public override bool IsKeepEvenIfActorDead
        {
            get { return _isKeep; }
        }

        public ActEnemyBodyAttack(
            Enemy enemy,
            CharacterBase target,
            Loc targetLoc,
            DirectDamageResult damage)
            : base(enemy, target, targetLoc, damage)
        {
            _isKeep = true;
        }

        private IEnumerator StartAttack(bool isApplySideEffect, MainSystem sys)
        {
            if (isApplySideEffect)
            {
                yield return sys.Parallel(HitAttack(Target, sys), Enemy.Skill.PlaySideEffect(Target, sys)); // ダメージ -> 副作用攻撃 の流れではどちらかが死亡するとどちらか一方が処理できなくなる。これにより回復により生存して副作用を受けないケースに完全には対応できていない。
                yield return Enemy.Skill.ApplySideEffect(Target, sys);
            }
            else
                yield return HitAttack(Target, sys);
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Actor.TurnAround(Target);
            TurnAroundTargetIfNeeded(Target, Actor, sys);

            var isApplySideEffect = NeedsApplySideEffect(sys.Random);
            // Only the routine selected by IsHit is created and passed on as an IEnumerator; the
            // miss routine is given isShoot true.
            yield return ProcEnemyBodyAttack.Run(Enemy, Target, IsHit ? StartAttack(isApplySideEffect, sys) : MissAttack(Target, true, sys), sys);

            yield return ReflectDirectDamageIf(sys);
            _isKeep = false;
        }
    }
}
