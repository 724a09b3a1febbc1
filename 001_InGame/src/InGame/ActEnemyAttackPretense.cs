/*
 * Plays a feint: the enemy turns, swings and lunges, and the target shows its damage reaction, but
 * no damage, message, reflection or side effect is applied. Because ConsumptionActCount is 0, the
 * feint uses no act count.
 */
using System.Collections;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class ActEnemyAttackPretense : ActEnemyAttackBase
    {
        public override int ConsumptionActCount
        {
            get { return 0; } // 行動時にプレイヤーを見失った場合、恐怖の威嚇を実行して希にパターンが壊れるので他の行動回数無し行動と同様に回数無効にした（元は 1）。
        }

        public ActEnemyAttackPretense(Enemy enemy, CharacterBase target)
            : base(enemy, target, target.Loc, new DirectDamageResult()) // 偽の攻撃ターン処理では、IsHit の判定などが行われて欲しくないので、直前に行った攻撃のヒット情報とかは考慮させない。
        {
        }

        private IEnumerator Anim_WaitAttack(Vector3 src)
        {
            // アニメーションを待って、位置を元に戻して後始末
            while (Actor.IsAnimationRunning())
                yield return null;

            Actor.Position = src;
            Actor.PlayWalk();
        }

        private IEnumerator Anim_Attack(MainSystem sys, Vector3 src, WelneLio.Randoms.RandomBase random)
        {
            Actor.PlayAttack();
            yield return Actor.WaitAnimation(Enemy.AnimParams.AttackHitStartFrameNo);
            yield return sys.Parallel(Target.ActionDamage(Target.Dir, false), Anim_WaitAttack(src)); // 必ず攻撃は空ぶる
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Actor.TurnAround(Target);
            TurnAroundTargetIfNeeded(Target, Actor, sys);

            // Actor.Position is read as an argument before StartMoveOnAttack begins the lunge, so
            // Anim_WaitAttack restores the position from before the lunge.
            yield return sys.Parallel(Anim_Attack(sys, Actor.Position, sys.Random), StartMoveOnAttack());
        }
    }
}
