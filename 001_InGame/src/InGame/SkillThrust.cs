/*
 * An enemy pushes the player backwards and hurts them. Apply accepts only a Player target. The
 * King Slime pushes inside ProcEnemyBodyAttack, while other enemies swing first and then push
 * while returning to their walk pose. StartThrust finds how far the player can fly away from the
 * enemy, up to ThrustRange, and slides the sprite there over time before committing the new cell.
 * It then refreshes the lighting and room state, applies damage (split with any character that
 * stopped the push), and may trip the player into dropping items. Finally it handles reflected
 * damage and queues any trap at the landing cell.
 */
using System;
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.Game;
using UnityEngine;

namespace InGame
{
    public class SkillThrust : SkillBase
    {
        /// <summary>
        /// Measured in world units per second: StartThrust divides the sliding distance by this
        /// value to get a duration in seconds.
        /// </summary>
        public const int ThrustSpeed = 1200;
        /// <summary>
        /// 突き飛ばす距離
        /// </summary>
        int ThrustRange => Value1;
        int InvolvedDamageDefault => Value2;
        bool IsTrip => Value3 == 1;
        /// <summary>
        /// Clamped so the trip always uses a range of at least 1, even when Value4 is 0 or
        /// negative.
        /// </summary>
        int ItemDropRange => Math.Max(1, Value4);

        public SkillThrust(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        { }

        /// <summary>
        /// Damage dealt to a character that blocks the push: Value2 normally, but 1 for metal
        /// bodies.
        /// </summary>
        int CalcInvolvedDamage(CharacterBase target)
        {
            if (!Utils.IsMetalBody(target))
                return InvolvedDamageDefault;
            else
                //金属ボディーの敵にはめり込めないようにするため
                return 1;
        }

        /// <summary>
        /// 副次的なダメージもあわせて与える
        /// </summary>
        IEnumerator Damage(Enemy senderEnemy, Player targetPlayer, FindFrontResult findResult, int damageToPlayer, MainSystem sys)
        {
            sys.Play(SoundEffects.PlayerDamage);
            // When a character stopped the push, both damage messages are shown first and both
            // damage procedures then run in parallel. Both use the sender's master id as the
            // cause.
            if (findResult.Target != null)
            {
                var involvedDamage = CalcInvolvedDamage(findResult.Target);
                sys.Msg.Damage(targetPlayer, damageToPlayer);
                sys.Msg.Damage(findResult.Target, involvedDamage);
                yield return sys.Parallel(
                    Proc.DamageSpecial(targetPlayer, damageToPlayer, new DamageCause(CauseType.Enemy, senderEnemy.Master.Id), sys),
                    Proc.DamageSpecial(findResult.Target, involvedDamage, new DamageCause(CauseType.Enemy, senderEnemy.Master.Id), sys)
                );
            }
            else
            {
                sys.Msg.Damage(targetPlayer, damageToPlayer);
                yield return Proc.DamageSpecial(targetPlayer, damageToPlayer, new DamageCause(CauseType.Enemy, senderEnemy.Master.Id), sys);
            }
        }

        public override IEnumerator Apply(Enemy senderEnemy, CharacterBase target, MainSystem sys)
        {
            // Non-player targets are ignored entirely, with no animation.
            Player targetPlayer = target as Player;
            if (targetPlayer == null)
                yield break;

            senderEnemy.TurnAround(targetPlayer);
            if (senderEnemy.IsKingSlime)
            {
                //キングスライムは突進アニメを待ってから
                yield return ProcEnemyBodyAttack.Run(senderEnemy, target, StartThrust(senderEnemy, targetPlayer, sys), sys);
            }
            else
            {
                sys.Play(SoundEffects.EnemyAttackSwing);
                if (senderEnemy.IsGeneralKnight)
                    yield return CharacterUtils.SkillAttackAnimation(senderEnemy, targetPlayer, sys);
                else
                    yield return CharacterUtils.DirectAttackAnimation(senderEnemy, targetPlayer, sys);

                yield return sys.Parallel(
                    StartThrust(senderEnemy, targetPlayer, sys),
                    CharacterUtils.RestoreWalk(senderEnemy)
                    );
            }
        }

        IEnumerator StartThrust(Enemy senderEnemy, Player targetPlayer, MainSystem sys)
        {
            // The room is looked up before the move, so room entry can be detected after landing.
            var prevRoom = sys.FindRoom(targetPlayer.Loc);
            var targetPlayerPositionZ = targetPlayer.PositionZ;
            targetPlayer.TurnAround(senderEnemy);
            targetPlayer.PlayDamage(targetPlayer.Dir);
            // The player has just turned to face the enemy, so the search runs opposite its
            // facing, meaning away from the enemy, for at most ThrustRange cells.
            var findResult = sys.FindFrontCharacter(targetPlayer.Loc, targetPlayer.Dir.Opposite(), ThrustRange);
            
            var srcLoc = targetPlayer.Loc;
            // A Destination result means the path ended freely. Otherwise the player stops on
            // PrevDestinationLoc, the last cell before the obstacle.
            var dstLoc = findResult.Type == FindFrontResultType.Destination ? findResult.DestinationLoc : findResult.PrevDestinationLoc;

            var srcPos = srcLoc.ToPosition();
            var dstPos = dstLoc.ToPosition();
            // When blocked, the sprite is aimed 0.55 of a map chip past the landing cell's centre
            // toward the obstacle. Row is negated to map onto y. The logical cell is still dstLoc.
            if (findResult.Type != FindFrontResultType.Destination)
            {
                var senderReverseDirDelta = senderEnemy.Toward(targetPlayer).Delta();
                dstPos += new Vector3(senderReverseDirDelta.Col * Config.ActualMapChipSize * 0.55f, -senderReverseDirDelta.Row * Config.ActualMapChipSize * 0.55f);
            }

            //光の更新を上からに対応するための処理
            bool isInitialPassage = sys.IsPassageCell(targetPlayer.Loc);

            //対象を目標まで動かす
            var distance = Vector2.Distance(new Vector2(srcPos.x, srcPos.y), new Vector2(dstPos.x, dstPos.y));
            // Example: a distance of 300 units at 1200 gives a 0.25 s slide. A distance of 0 skips
            // the loop.
            var duration = distance / ThrustSpeed;
            var elapsed = 0.0f;
            while (elapsed < duration)
            {
                // Each frame adds Time.deltaTime, so the slide is time-based rather than
                // frame-based. The z coordinate stays at the value saved before the push.
                elapsed += Time.deltaTime;

                targetPlayer.Position = Utils.Lerp(srcPos, dstPos, elapsed / duration, targetPlayerPositionZ);
                targetPlayer.SyncCameraPosition();
                //光の更新を上からに対応するための処理
                if (isInitialPassage) sys.UpdatePassageSpotlightPosition(targetPlayer.Position);
              
                yield return null;
            }

            yield return new WaitForSeconds(0.06f);

            //移動しおわったら帽子などをかぶせなおす
            if (targetPlayer.IsStatus(StatusType.Sleep))
                targetPlayer.PlaySleep();
            else
                targetPlayer.PlayWalk();
            // The logical cell changes only after the slide, so lookups during the animation still
            // see the old cell.
            targetPlayer.UpdateLoc(dstLoc);

            if (isInitialPassage)
                sys.UpdatePassageSpotlightPosition(targetPlayer.Position);
            sys.UpdateSpotlight(dstLoc);
            sys.UpdateEnemyVisible();
            var room = sys.FindRoom(dstLoc);
            if (room != null && room != prevRoom)
            {
                sys.OnRoomEntering(room, dstLoc);
                sys.OnRoomEntered(room, dstLoc);
            }

            // Damage is rolled after landing and uses sys.Random.
            int damageToPlayer = DamageCalculator.CalcPlayerDamage(senderEnemy, targetPlayer, sys.Random);
            yield return Damage(senderEnemy, targetPlayer, findResult, damageToPlayer, sys);

            // トゲに刺さって倒れた場合は何もしない
            if (targetPlayer.Hp <= 0)
                yield break;

            // For a trip, an ItemDropDummy skill with range ItemDropRange is created for the same
            // owner. The player faces away from the enemy for the drop unless the push hit a wall,
            // and then turns back and returns to the walk pose.
            if (IsTrip)
            {
                SkillBase stanSkill = SkillFactory.Create(new Skill(SkillType.ItemDropDummy, ItemDropRange), Owner);
                if(!findResult.IsWallCollided)
                    targetPlayer.UpdateDir(targetPlayer.Dir.Opposite());
                yield return stanSkill.Use(targetPlayer, sys);
                targetPlayer.TurnAround(senderEnemy);
                targetPlayer.PlayWalk();
            }

            // The same damage value rolled above is passed on for reflection back to the enemy.
            yield return Proc.ReflectDirectDamageIf(senderEnemy, targetPlayer, new[] { damageToPlayer }, sys);

            //動いた後に罠発動
            var fieldTrap = sys.FindFieldTrap(dstLoc);
            if (fieldTrap != null)
            {
                // The landing cell's trap is queued as an act rather than run here.
                var actFiretrap = new ActPlayerFireTrap(targetPlayer, fieldTrap, false);
                sys.AddAct(actFiretrap);
            }

            sys.PassiveEnemyActionIf();
        }
    }
}
