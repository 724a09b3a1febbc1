/*
 * Plays an enemy attack that strikes twice in one animation, each strike with its own precomputed
 * DirectDamageResult. The base receives the first result, so IsHit and DamageValue reflect only
 * the first strike, while StartAttack handles both strikes itself. Death is checked once through
 * Proc.DieIf after both strikes. Then the damage of every strike that hit is reflected, and the
 * capture check runs.
 */
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 二回攻撃（バルジマウス/攻撃モーション8、武闘団の弟子/攻撃モーション6）
    /// </summary>
    public class ActEnemyDoubleAttack : ActEnemyAttackBase
    {
        /// <summary>
        /// Offset and depth for one strike's damage or miss popup, which keep the two popups apart.
        /// </summary>
        struct PopupParam
        {
            public Vector3 Offset { get; private set; }
            public float Z { get; private set; }

            public PopupParam(float offsetXY, float z)
            {
                Offset = new Vector3(offsetXY, offsetXY);
                Z = z;
            }
        }

        private bool _isKeep;
        private DirectDamageResult _damageResult1;
        private DirectDamageResult _damageResult2;

        public override bool IsKeepEvenIfActorDead
        {
            get { return _isKeep; }
        }

        public ActEnemyDoubleAttack(Enemy enemy, CharacterBase target, Loc targetLoc, DirectDamageResult damageResult1, DirectDamageResult damageResult2)
            : base(enemy, target, targetLoc, damageResult1)
        {
            _isKeep = true;
            _damageResult1 = damageResult1;
            _damageResult2 = damageResult2;
        }

        /// <summary>
        /// Captures the body's starting position and returns a closure that adds the body's later
        /// displacement to the actor's starting position. For example, a body moved by (0.2, 0.1)
        /// yields the starting position plus (0.2, 0.1), so the result follows the body as the
        /// animation moves it.
        /// </summary>
        private Func<Vector3> GetBodyPositionFn()
        {
            var body = Actor.GetBody();
            var originalBodyPosition = body.transform.position;
            var originalPosition = Actor.Position;
            return () =>
            {
                var delta = body.transform.position - originalBodyPosition;
                return originalPosition + delta;
            };
        }

        private IEnumerator WaitStartHit(int waitFrameNo, Func<Vector3> getBodyPositionFn)
        {
            while (Actor.IsAnimationRunning())
            {
                Actor.SyncShadowPosition(getBodyPositionFn());
                // Stops at the given frame or when the animation ends, syncing the shadow to the
                // body on every frame before that.
                if (Actor.AnimationFrameNoNow >= waitFrameNo)
                    break;
                yield return null;
            }
        }

        private IEnumerator StartHit(DirectDamageResult damageResult, PopupParam popupParam, MainSystem sys)
        {
            // Meteorshower on the target turns the strike's damage into 0, which is still shown as
            // a message and popup.
            var damage = Target.IsStatus(StatusType.Meteorshower) ? 0 : damageResult.Damage;
            sys.Msg.Damage(Actor, Target, damage, false);
            sys.PlaySeDamage(Target, false);
            // Death is not resolved in this method; Run calls Proc.DieIf once both strikes have
            // played.
            Target.DamageHp(damage, new DamageCause(CauseType.Enemy, Enemy.Master.Id), sys.Random);
            StartPopupDamage(damage, popupParam, sys);

            // A deep-sleeping target wakes only when the probability roll succeeds.
            bool isStopDeepSleep = Target.IsStatus(StatusType.SleepDeep) && sys.IsFire(sys.DungeonSettingMaster.DeepSleepWakeUpProbability);
            yield return Target.ActionDamage(Target.Dir, isStopDeepSleep);
        }

        private void StartMiss(PopupParam param, MainSystem sys)
        {
            sys.Msg.Miss(Enemy);

            if (!Target.IsStatusSleepFamily())
                Target.PlayWalk();

            sys.Play(SoundEffects.EnemyAttackMiss);
            // The miss popup runs as a separate coroutine, so it does not delay the second strike.
            sys.StartCoroutine(EffectAnim.PopupMiss(Target, param.Offset, param.Z));
        }

        private void StartPopupDamage(int damage, PopupParam param, MainSystem sys)
        {
            sys.StartCoroutine(EffectAnim.PopupDamageValue(Target, damage, param.Offset, param.Z));
        }

        private IEnumerator StartAttack(MainSystem sys)
        {
            var random = sys.Random;
            var getBodyPosition = GetBodyPositionFn();

            sys.Play(SoundEffects.EnemyAttackSwing);
            Actor.PlayAttack();
            yield return WaitStartHit(Enemy.AnimParams.AttackHitStartFrameNo, getBodyPosition);

            // 1 撃目の処理
            var popupParam1 = new PopupParam(0, 0.5f);
            // The second popup is shifted by an eighth of a map chip in x and y, e.g. a chip size
            // of 48 gives an offset of 6, and sits at depth 0 instead of 0.5.
            var popupParam2 = new PopupParam(Config.ActualMapChipSize / 8f, 0);
            if (_damageResult1.IsHit)
                yield return StartHit(_damageResult1, popupParam1, sys);
            else
                StartMiss(popupParam1, sys);

            // 2 撃目の処理
            yield return WaitStartHit(Enemy.AnimParams.AdditionalAttackHitStartFrameNo, getBodyPosition);
            sys.Play(SoundEffects.EnemyAttackSwing);
            if (_damageResult2.IsHit)
                yield return StartHit(_damageResult2, popupParam2, sys);
            else
                StartMiss(popupParam2, sys);

            // 攻撃終了アニメーション待ち、復帰処理
            yield return Actor.WaitAnimation();
            // Snaps the actor back to its tile after the lunge.
            Actor.Position = Actor.Loc.ToPosition();
            Actor.PlayWalk();
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            Actor.TurnAround(Target);
            TurnAroundTargetIfNeeded(Target, Actor, sys);

            // 1撃目前に構えアニメーション
            if (Enemy.AttackMotionType == EnemyAttackMotionType.Slash3)
                yield return Actor.PlayOneShotKamae();

            // 攻撃アニメーション
            yield return sys.Parallel(StartAttack(sys), StartMoveOnAttack());

            // ダメージ評価
            yield return Proc.DieIf(Actor, Target, false, new DamageCause(CauseType.Enemy, Enemy.Master.Id), sys);

            // 反射
            var damages = new[] { _damageResult1, _damageResult2 }.Where(e => e.IsHit).Select(e => e.Damage).ToArray();
            yield return Proc.ReflectDirectDamageIf(Actor, Target, damages, sys);

            yield return sys.OnCaptureEnemyIfExists(false);
            _isKeep = false;
        }
    }
}
