/*
 * Plays a projectile attack from the player. Shoot plays the subclass's sound and waits on the
 * throw animation. It then asks sys.FindFrontEnemy for a target along effectDir and flies a
 * rotated effect object from the player toward that target, or toward the cell found. Last, it
 * calls the subclass's Hit. Subclasses supply the sound, the effect object and the hit behaviour,
 * while the shared helpers turn a direction into a sprite angle and line offsets and move the
 * object in a straight line before destroying it.
 */
using System;
using System.Collections;
using UnityEngine;
using Library_SpriteStudio.Utility;
using BrateVo.DotRike;
using WelneLio.Audio;

namespace InGame
{
    public abstract class ProcEffectball
    {
        // 効果音
        protected abstract IPlayList SeShoot();

        // 攻撃エフェクトを作る
        protected abstract GameObject CreateEffectball(Dir dir);

        // 攻撃が命中した際の処理
        public abstract IEnumerator Hit(Player player, CharacterBase target, Func<CharacterBase, IEnumerator> procDamage,
                                        InGame.MainSystem sys);

        /// <summary>
        /// Maps the eight directions to a z rotation in 45-degree steps, with U at 0 and L at 90;
        /// any other value falls back to 0, the same as U.
        /// </summary>
        protected float GetEffectAngle(Dir dir)
        {
            switch (dir) {
            case Dir.UL:
                return 45f;
            case Dir.L:
                return 90f;
            case Dir.DL:
                return 135f;
            case Dir.D:
                return 180f;
            case Dir.DR:
                return 225f;
            case Dir.R:
                return 270f;
            case Dir.UR:
                return 315f;
            case Dir.U:
                return 0f;
            }

            return 0f;
        }

        /// <summary>
        /// Shifts both ends of the flight line by fractions of the map chip size. For example, with
        /// a chip size of 100 and Dir.L, the start moves by (70, 20) and the end by (0, 20). D and
        /// U move only the start, and an unlisted direction leaves both points unchanged.
        /// </summary>
        protected static Line GetEndPositions(Vector3 src, Vector3 dst, Dir dir)
        {
            Vector3 src_add      = Vector3.zero;
            Vector3 dst_add      = Vector3.zero;
            float   chip_size    = Config.ActualMapChipSize;

            switch (dir) {
            case Dir.D:
                src_add = new Vector3(0f, chip_size * 0.8f);
                break;
            case Dir.DL:
                src_add = new Vector3(chip_size * 0.3f, chip_size * 0.3f);
                dst_add = new Vector3(0f, chip_size * 0.3f);
                break;
            case Dir.L:
                src_add = new Vector3(chip_size * 0.7f, chip_size * 0.2f);
                dst_add = new Vector3(0f, chip_size * 0.2f);
                break;
            case Dir.UL:
                src_add = new Vector3(chip_size * 0.4f, -chip_size * 0.3f);
                dst_add = new Vector3(0f, chip_size * 0.1f);
                break;
            case Dir.U:
                src_add = new Vector3(0f, -chip_size * 0.4f);
                break;
            case Dir.UR:
                src_add = new Vector3(-chip_size * 0.4f, -chip_size * 0.3f);
                dst_add = new Vector3(0f, chip_size * 0.1f);
                break;
            case Dir.R:
                src_add = new Vector3(-chip_size * 0.7f, chip_size * 0.2f);
                dst_add = new Vector3(0f, chip_size * 0.2f);
                break;
            case Dir.DR:
                src_add = new Vector3(-chip_size * 0.3f, chip_size * 0.3f);
                dst_add = new Vector3(0f, chip_size * 0.3f);
                break;
            }

            return new Line(src + src_add, dst + dst_add);
        }

        protected IEnumerator ShootAnimation(Vector3 start, Vector3 end, Dir dir)
        {
            // Flight time grows with 2D distance at 650 units per second, so a 1300-unit shot
            // lasts 2 seconds and a zero-length shot lasts 0.
            float sec = Utils.Distance2D(start, end) / 650f;

            var effectball = CreateEffectball(dir);

            yield return CAction.Lerp(sec, start, end, pos => effectball.transform.position = pos);

            // The effect object is destroyed once the lerp has finished, so each call creates and
            // removes its own object.
            UnityEngine.Object.Destroy(effectball);
        }

        public IEnumerator Shoot(Player player, Dir effectDir, Func<CharacterBase, IEnumerator> procDamage,
                                 InGame.MainSystem sys)
        {
            sys.Play(SeShoot());

            player.PlayThrow(player.Dir);
            yield return player.WaitAnimation((int)Player.Ani.Throw);

            // Quad targets are aimed at their grid cell's position instead of their own Position;
            // with no target the destination cell is used.
            Func<Loc, CharacterBase, Vector3> getTargetPos =
                (aTargetLoc, aTarget) => aTarget != null ? (aTarget.IsQuad ? aTargetLoc.ToPosition() : aTarget.Position)
                                                   : aTargetLoc.ToPosition();

            // The search uses effectDir with no range limit, while GetEndPositions below offsets
            // by the player's facing instead.
            var findResult = sys.FindFrontEnemy(player.Loc, effectDir, int.MaxValue);

            var targetPos = getTargetPos(findResult.DestinationLoc, findResult.Target);
            var line      = GetEndPositions(player.Position, targetPos, player.Dir);

            var start = line.Start;
            var end   = line.End;
            // The end point is clamped to the screen relative to the start before the flight
            // begins.
            end = Utils.ClampInScreen(start, end);

            // Returning to the walk animation and the flight run together; Hit is called only
            // after both finish and only when an enemy was found.
            yield return sys.Parallel(player.RestoreWalkAnimation((int)Player.Ani.ThrowLast),
                                      ShootAnimation(start, end, effectDir));

            if (findResult.Target != null) {
                yield return Hit(player, findResult.Target, procDamage, sys);
            }
        }
    }
}
