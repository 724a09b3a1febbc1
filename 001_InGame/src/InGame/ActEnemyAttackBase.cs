/*
 * Holds the shared state and steps for enemy attacks on a single target: the target, the location
 * aimed at, and a precomputed DirectDamageResult whose miss flag and damage drive IsHit, IsMiss
 * and DamageValue. Subclasses call its pieces from Run, usually turning, lunging, hitting or
 * missing, then reflecting damage. IsInvalid and RunAdditional override members of Act.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System.Collections;

namespace InGame
{
    public abstract class ActEnemyAttackBase : ActEnemyBase
    {
        private DirectDamageResult _damage;

        protected CharacterBase Target { get; private set; }

        protected Loc TargetLoc { get; private set; }

        protected int DamageValue
        {
            get { return _damage.Damage; }
        }

        protected bool IsHit
        {
            get { return !IsMiss; }
        }

        protected bool IsMiss
        {
            get { return _damage.IsMiss; }
        }

        protected ActEnemyAttackBase(Enemy enemy, CharacterBase target, Loc targetLoc, DirectDamageResult damage)
            : base(enemy)
        {
            Assert.IsNotNull(enemy);
            Assert.IsNotNull(target);

            Target = target;
            TargetLoc = targetLoc;
            _damage = damage;
        }

        protected void TurnAroundTargetIfNeeded(CharacterBase target, CharacterBase actor, MainSystem sys)
        {
            // 攻撃されても透明ゴーストは向きを変えない
            var player = target as Player;
            if (player != null && actor is Enemy && ((Enemy)actor).IsGhostFamily && !player.IsVisibleGhost)
                return;
            Utils.TurnAroundTargetIfNeeded(target, actor, sys);
        }

        /// <summary>
        /// The attack is void when the target has died or no longer stands on the location it was
        /// aimed at.
        /// </summary>
        public override bool IsInvalid()
        {
            if (Target.Hp <= 0)
                return true; // ターゲットが死んだ場合は無効とする

            if (!Target.IsOccupy(TargetLoc))
                return true; // ターゲットがいない場合は無効とする

            return false;
        }

        /// <summary>
        /// 副作用攻撃の判定を行う。
        /// </summary>
        protected bool NeedsApplySideEffect(WelneLio.Randoms.RandomBase random)
        {
            // ヒットしていれば副作用(ステータス異常)
            if (IsHit && Enemy.Skill.IsSideEffect)
            {
                if (Enemy.IsStatus(StatusType.RopeSnake))
                    return false; // ロープヘビは戦闘の度にステータスが残らないように調整したが、やはり戦闘後もロープ状態を保持する。ステータス異常攻撃時はステータス異常攻撃の振る舞いを優先。

                // The skill's own check runs first, and the probability roll through Utils.IsFire
                // runs only when that check passes, so a miss, a skill without a side effect or a
                // RopeSnake enemy never draws from the random source here.
                if (Enemy.Skill.NeedsApplySideEffect(Target, random))
                    return Utils.IsFire(Enemy.SkillInvokeProbability, random);
            }
            return false;
        }

        protected override IEnumerator RunAdditional(MainSystem sys)
        {
            if (Enemy.IsStatus(StatusType.RopeSnake))
                yield break; // ロープヘビはスキル発動しない

            // ヒットしていれば追加効果
            if (IsHit && Target.Hp > 0 && Enemy.Skill.IsAdditional)
            {
                // Additional effects are a separate path from side effects: they need a hit, a
                // living target and a successful roll with SkillInvokeProbability.
                if (sys.IsFire(Enemy.SkillInvokeProbability))
                    yield return Enemy.Skill.Apply(Enemy, Target, sys);
            }
        }

        protected IEnumerator StartMoveOnAttack()
        {
            // An invisible actor skips the lunge and stays on its tile.
            if (!Actor.Visible)
                yield break;

            // Lunges over a duration of 0.1 with OutExpo easing toward the point
            // CalcEnemyAttackDstPosition gives, so callers return the actor to its tile
            // afterwards.
            yield return CAction.MoveWithEase(Actor, 0.1f, CharacterUtils.CalcEnemyAttackDstPosition(Enemy, Target), EaseType.OutExpo);
        }

        protected IEnumerator HitAttack(CharacterBase target, MainSystem sys)
        {
            // Metal bodies cap the damage through Math.Min, e.g. 12 becomes 1 while 0 stays 0.
            var damage = DamageValue;
            if (Utils.IsMetalBody(target))
                damage = System.Math.Min(1, damage); // ウォークンの体にダメージが発生しても 1 に抑えられる

            sys.Msg.Damage(Actor, target, damage, false);
            sys.PlaySeDamage(target, false);
            yield return Proc.DirectDamage(Enemy, target, damage, sys);
        }

        protected IEnumerator MissAttack(CharacterBase target, bool isShoot, MainSystem sys)
        {
            sys.Msg.Miss(Enemy);

            // A sleeping target keeps its sleep pose; any other target is reset to its walk
            // animation.
            if (!target.IsStatusSleepFamily())
                target.PlayWalk();

            sys.Play(SoundEffects.EnemyAttackMiss);
            yield return EffectAnim.PopupMiss(target);
        }

        protected IEnumerator ReflectDirectDamageIf(MainSystem sys)
        {
            // 盾反射
            if (IsHit)
            {
                // Only the single damage value of this result is reflected, and a miss reflects
                // nothing.
                yield return Proc.ReflectDirectDamageIf(Actor, Target, new[] { DamageValue }, sys);
            }
        }
    }
}
