/*
 * Plays an enemy's crossbow shot. Run turns the shooter, and the target if needed, then looks for
 * the first character in front of the shooter along its facing and shoots at that character. The
 * arrow leaves from a per-facing offset on the shooter's sprite and flies to a point set back from
 * the target's cell, with the start clamped to the screen. A hit plays out the attack damage; a
 * miss drops an arrow item on the target's cell. Captured enemies are checked after the shot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// クロスボウで撃つ攻撃
    /// </summary>
    public class ActEnemyShootArrowAttack : ActEnemyAttackBase
    {
        public ActEnemyShootArrowAttack(Enemy enemy, CharacterBase target, Loc targetLoc, DirectDamageResult damage) : base(enemy, target, targetLoc, damage)
        {
        }

        static Vector3 GetArrowInitialPosition(Enemy sender)
        {
            // Offsets are given in dots for each facing and converted by Utils.Dot2Size into a
            // shift of the shooter's actual position; any facing not listed uses the same offset
            // as Down.
            var v = new Func<Dir, Tuple<int, int>>(dir =>
            {
                switch (dir)
                {
                    case Dir.Up: return Tuple.Create(6, 10);
                    case Dir.Right: return Tuple.Create(17, -4);
                    case Dir.Down: return Tuple.Create(-6, -18);
                    case Dir.Left: return Tuple.Create(-17, 1);
                    case Dir.UpRight: return Tuple.Create(18, 9);
                    case Dir.DownRight: return Tuple.Create(10, -16);
                    case Dir.DownLeft: return Tuple.Create(-17, -11);
                    case Dir.UpLeft: return Tuple.Create(-12, 13);
                }
                return Tuple.Create(-6, -18);
            })(sender.Dir);

            var col = Utils.Dot2Size(v.Item1);
            var row = Utils.Dot2Size(v.Item2);
            return sender.ActualPosition + new Vector3(col, row);
        }

        public static IEnumerator Anim_ShootArrow(Enemy sender, Loc targetLoc)
        {
            sender.PlayAttack();
            yield return sender.WaitAnimation(10);

            var start = GetArrowInitialPosition(sender);
            // Row differences map to negative y, so a target one row below the shooter lands one
            // chip size lower on screen.
            var goal = targetLoc - sender.Loc;
            var target = start + new Vector3(goal.Col * Config.ActualMapChipSize, -goal.Row * Config.ActualMapChipSize);

            var unit = goal.Sign();
            // The end point moves back toward the shooter. On the same row it moves back 0.8 chip.
            // On the same column it moves back 0.6 chip when the target is below (one chip minus
            // 0.4) and 0.7 chip when above (one chip minus 0.3). On a diagonal it moves back 0.6
            // chip in x and 0.5 chip in y. For example, a target three columns to the right gives
            // unit.Col 1 and moves x left by 0.8 chip.
            if (sender.Loc.Row == targetLoc.Row)
            {
                target.x -= unit.Col * Config.ActualMapChipSize * 0.8f;
            }
            else if (sender.Loc.Col == targetLoc.Col)
            {
                target.y += unit.Row * Config.ActualMapChipSize;
                if (unit.Row > 0)
                {
                    target.y -= Config.ActualMapChipSize * 0.4f;
                }
                else
                {
                    target.y += Config.ActualMapChipSize * 0.3f;
                }
            }
            else
            {
                target.x -= unit.Col * Config.ActualMapChipSize * 0.6f;
                target.y += unit.Row * Config.ActualMapChipSize * 0.5f;
            }

            // Only the start point is replaced by the clamped result; the computed target stays as
            // it is.
            start = Utils.ClampInScreen(target, start);
            yield return CAction.ShootArrow(start, target, sender.Dir, 1);
        }

        IEnumerator WaitShoot(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Actor.PlayWalk();
        }

        IEnumerator StartShoot(CharacterBase target, MainSystem sys)
        {
            sys.Play(SoundEffects.EnemyShotArrow);
            yield return Anim_ShootArrow(Enemy, target.Loc);
            yield return sys.Parallel(IsHit ? HitShoot(target, sys) : MissShoot(target, sys));
        }

        IEnumerator HitShoot(CharacterBase target, MainSystem sys)
        {
            // On a hit the walk pose returns 0.3 seconds in, in parallel with the hit damage; on a
            // miss it returns after 0.02 seconds.
            yield return sys.Parallel(WaitShoot(0.3f), HitAttack(target, sys));
        }

        IEnumerator MissShoot(CharacterBase target, MainSystem sys)
        {
            // A missed arrow lands as an item on the target's cell, using the dungeon's arrow item
            // id.
            sys.DropItemToFloor(sys.DungeonSettingMaster.EnemyArrowItemId, 1, target.Loc);
            yield return sys.Parallel(WaitShoot(0.02f), MissAttack(target, true, sys));
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // 実行時に再度target.Locを採用した場合、直進矢の方向がおかしくなる問題があるため
            // 意図的にこのActが保持しているTargetLocではなく、直接Target.Locから現在位置を採用している
            Assert.IsTrue(Target.IsOccupy(TargetLoc));

            Actor.TurnAround(Target);
            TurnAroundTargetIfNeeded(Target, Actor, sys);

            // 直進のプログラムで、ターゲットの正確な位置を取得する（なぜかTargetLocを直接使うとたまに意図しない方向へ矢が消えて行く）
            var findResult = sys.FindFrontCharacter(Actor.Loc, Actor.Dir, int.MaxValue);
            Assert.IsNotNull(findResult.Target);

            yield return StartShoot(findResult.Target, sys);

            yield return sys.OnCaptureEnemyIfExists(false);
        }
    }
}
