/*
 * Drives the enemy in front of the player forward along the player's facing, then damages it and
 * any enemy it slammed into. Use checks reach and the hit roll, which puzzle dungeons skip. It
 * then plays the attack and runs StartThrust while the player's walk pose is restored. StartThrust
 * takes the single-cell or quad path, slides the target with MoveAnimation, commits its new cell
 * and deals all damage in parallel through DamageRange. A target still alive on water is warped,
 * and the routine ends with PassiveEnemyActionIf.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// クリスタル 突き刺し
    /// </summary>
    public class SkillCrystalThrust : SkillBase
    {
        /// <summary>
        /// The most cells the target can be pushed: the search distance on the single-cell path and
        /// the step limit on the quad path.
        /// </summary>
        private int ThrustRange { get { return this.Value1; } }

        /// <summary>
        /// Fixed damage dealt to each enemy the pushed target collides with.
        /// </summary>
        private int InvolvedDamageDefault { get { return this.Value2; } }

        /// <summary>
        /// Multiplier for the pushed target's direct-attack damage; Value3 is a percentage, so 150
        /// gives 1.5.
        /// </summary>
        private float DamageFactor { get { return this.Value3 / 100f; } }

        public SkillCrystalThrust(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// A metal-bodied enemy caught in the collision takes 1 damage instead of
        /// InvolvedDamageDefault.
        /// </summary>
        private int CalcInvolvedDamage(CharacterBase target)
        {
            if (!target.IsMetalBody())
            {
                return this.InvolvedDamageDefault;
            }

            return 1;
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player)sender;
            var target = sys.FindEnemy(player.Front());
            if (target != null && player.IsReachAttack(player.Dir, sys.Floor))
            {
                // In a puzzle dungeon the hit roll is skipped, so the thrust always connects
                // there.
                if (sys.IsPuzzleDungeon || ProcPlayerDirectAttack.DrawAttackHitProbability(player, sys.DungeonSettingMaster.PlayerAttackHitProbability, sys.Random))
                {
                    sys.Play(SoundEffects.PlayerWeaponSwing);
                    yield return CharacterUtils.DirectAttackAnimation(player, sys);
                    // The player's pose recovers while the target is being pushed.
                    yield return sys.Parallel(StartThrust(player, target, sys), CharacterUtils.RestoreWalk(player));
                }
                else
                {
                    yield return CharacterUtils.Miss(player, target, sys);
                }
            }
            else
            {
                yield return ProcPlayerSwing.Run(player, sys);
            }
        }

        /// <summary>
        /// Shows the damage message, then applies fixed direct damage credited as a player direct
        /// attack.
        /// </summary>
        private IEnumerator DamageSingleSub(Player player, Enemy target, int damage, MainSystem sys)
        {
            sys.Msg.Damage(target, damage);
            yield return Proc.DirectDamage(player, target, damage, false, CauseType.PlayerDirectAttack, sys);
        }

        /// <summary>
        /// Builds one coroutine per victim. The pushed target takes a regular direct attack scaled
        /// by DamageFactor, without a second attack animation. Each involved enemy takes
        /// CalcInvolvedDamage. A null array means only the target is damaged.
        /// </summary>
        private IEnumerator[] DamageRange(Player player, Enemy target, Enemy[] involvedEnemies, MainSystem sys)
        {
            var list = new List<IEnumerator>();
            list.Add(ProcPlayerDirectAttack.RunNoAttackAnimation(player, target, true, false, this.DamageFactor, null, sys));
            if (involvedEnemies != null)
            {
                foreach (var enemy in involvedEnemies)
                {
                    list.Add(DamageSingleSub(player, enemy, CalcInvolvedDamage(enemy), sys));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Slides the enemy from src to dst at SkillThrust.ThrustSpeed while keeping its current Z.
        /// The duration is the planar distance divided by the speed: a distance of 96 at a speed of
        /// 480 takes 0.2 s. A zero distance gives zero duration, so no frames run.
        /// </summary>
        private IEnumerator MoveAnimation(Enemy enemy, Vector3 src, Vector3 dst)
        {
            var diff = Vector2.Distance(new Vector2(src.x, src.y), new Vector2(dst.x, dst.y));
            var duration = diff / SkillThrust.ThrustSpeed;
            var elapsed = 0f;
            var targetPositionZ = enemy.PositionZ;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                var p = elapsed / duration;
                var pos = Utils.Lerp(src, dst, p, targetPositionZ);
                enemy.Position = pos;
                yield return null;
            }
        }

        private IEnumerator StartThrust(Player player, Enemy target, MainSystem sys)
        {
            if (target.IsQuad)
            {
                yield return StartThrustQuad(player, target, sys);
                yield break;
            }

            // Searches up to ThrustRange cells beyond the target, along the player's facing rather
            // than the target's.
            var findResult = sys.FindFrontEnemy(target.Loc, player.Dir, this.ThrustRange);
            var orgLoc = target.Loc;

            // A Destination result means the path was clear and the target ends on the found cell;
            // any other result stops it on the cell before the obstacle.
            var dstLoc =
                findResult.Type == FindFrontResultType.Destination
                ? findResult.DestinationLoc
                : findResult.PrevDestinationLoc;
            var src = orgLoc.ToPosition();
            var dst = dstLoc.ToPosition();
            if (findResult.Type != FindFrontResultType.Destination)
            {
                // 障害物があったら食い込む
                var del = player.Toward(target).Delta();
                // Pushes the drawn end point 0.55 of a tile toward the obstacle, and Row is
                // negated to turn the grid offset into screen y. The logical cell stays dstLoc.
                dst += new Vector3(del.Col * Config.ActualMapChipSize * 0.55f, -del.Row * Config.ActualMapChipSize * 0.55f);
            }

            target.PlayDamage(target.Dir);
            yield return this.MoveAnimation(target, src, dst);
            yield return new WaitForSeconds(0.1f);
            // The grid cell changes only after the slide and a 0.1 s pause, so the water check and
            // damage below use the new location.
            target.UpdateLoc(dstLoc);

            // A target in deep sleep goes back to its sleep pose instead of walking.
            if ((target.IsStatus(StatusType.DeepSleep)))
            {
                target.PlaySleep();
            }
            else
            {
                target.PlayWalk();
            }

            // The enemy found in the way, if there is one, is the only involved enemy;
            // CollectNotNull drops a null so only the target is hit when nothing was in the way.
            yield return sys.Parallel(DamageRange(player, target, new[] { findResult.Target as Enemy }.CollectNotNull(), sys));
            // A target that survives and ends on a water cell is warped away.
            if (target.Hp > 0 && sys.Floor.IsWaterCell(target.Loc))
            {
                yield return sys.Warp(target);
            }

            sys.PassiveEnemyActionIf();
        }

        /// <summary>
        /// A quad enemy covers a block of cells, so each step checks every cell of the block at the
        /// next location. The push stops one step before a wall or another enemy, and every other
        /// enemy found in that block is collected as involved. For example, with ThrustRange 3 and
        /// a wall two steps ahead, step 1 passes, step 2 collides, and dstLoc falls back to step 1.
        /// If nothing blocks the way, dstLoc ends ThrustRange steps ahead.
        /// </summary>
        private IEnumerator StartThrustQuad(Player player, Enemy targetQuad, MainSystem sys)
        {
            Assert.IsTrue(targetQuad.IsQuad);
            var dist = 0;
            var dstLoc = targetQuad.Loc;
            var collideWall = false;
            var invEnemies = new List<Enemy>();
            for (; dist < this.ThrustRange; dist++)
            {
                var prevLoc = dstLoc;
                dstLoc = dstLoc.Forward(player.Dir);

                if (dstLoc.Quad().Any(e => sys.Floor.IsWallCell(e)))
                {
                    collideWall = true;
                }

                foreach (var loc in dstLoc.Quad())
                {
                    var enemy = sys.FindEnemy(loc);
                    // The IndexOf check keeps each enemy only once, even when it fills several
                    // cells of the block.
                    if (enemy != null && enemy != targetQuad && invEnemies.IndexOf(enemy) == -1)
                    {
                        invEnemies.Add(enemy);
                    }
                }

                if (collideWall || invEnemies.Count > 0)
                {
                    dstLoc = prevLoc;
                    break;
                }
            }

            {
                var orgLoc = targetQuad.Loc;

                var src = orgLoc.ToPosition();
                var dst = dstLoc.ToPosition();
                // A blocked push gets the same 0.55-tile overlap as the single-cell path.
                if ((collideWall || invEnemies.Count > 0))
                {
                    // 障害物があったら食い込む
                    var del = player.Toward(targetQuad).Delta();
                    dst += new Vector3(del.Col * Config.ActualMapChipSize * 0.55f, -del.Row * Config.ActualMapChipSize * 0.55f);
                }

                targetQuad.PlayDamage(targetQuad.Dir);
                yield return this.MoveAnimation(targetQuad, src, dst);
                yield return new WaitForSeconds(0.1f);
                targetQuad.UpdateLoc(dstLoc);
            }

            if (targetQuad.IsStatus(StatusType.DeepSleep))
            {
                targetQuad.PlaySleep();
            }
            else
            {
                targetQuad.PlayWalk();
            }

            yield return sys.Parallel(DamageRange(player, targetQuad, invEnemies.ToArray(), sys));
            // The quad target is warped if it survives and any one of its cells is water.
            if (targetQuad.Hp > 0 && dstLoc.Quad().Any(e => sys.Floor.IsWaterCell(e)))
            {
                yield return sys.Warp(targetQuad);
            }

            sys.PassiveEnemyActionIf();
        }
    }
}
