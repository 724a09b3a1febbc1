/*
 * Plays the player's arrow shot. After waiting on the ShotNormal animation, the arrow flies from a
 * per-direction hand point toward the destination cell. Its end is pulled back toward the player
 * so it stops near the target, and it is adjusted again when the shot misses. Distances are map
 * chip sizes scaled from the grid difference between the player and the destination.
 */
using System.Collections;
using UnityEngine;
using BrateVo.DotRike;

namespace InGame
{
    public static class ProcPlayerShoot
    {
        public static IEnumerator ShootArrowAnimation(Player player, Loc destinationLoc, bool isHit, Dir arrowDir,
                                                      int arrowImageId)
        {
            player.PlayShoot(player.Dir, arrowImageId);
            yield return player.WaitAnimation((int)Player.Ani.ShotNormal);

            float ChipSize = Config.ActualMapChipSize;

            // ショットは、self.position でなく、イラストの持ち手付近を比率で求める
            Vector3 src = GetArrowInitialPosition(player);

            // Columns add to x while rows are negated for y, so a positive row difference lowers
            // dst.y by one chip per row.
            Loc diff = destinationLoc - player.Loc;
            Vector3 dst = src + new Vector3(diff.Col * ChipSize, -diff.Row * ChipSize);
            Loc sign = diff.Sign();

            // Trace: a target three columns right on the same row with chip size 100 gives dst.x =
            // src.x + 300 - 80 = src.x + 220, and a miss takes another 40 off.
            if (player.Loc.Row == destinationLoc.Row) {
                // 横軸に矢が飛ぶので、終点x座標を補正
                dst.x -= sign.Col * ChipSize * 0.8f;
            } else if (player.Loc.Col == destinationLoc.Col) {
                dst.y += sign.Row * ChipSize;

                // プレイヤーが下方向にいるときは更に補正(見下ろしビューなので要補正)
                if (sign.Row > 0)
                {
                    dst.y -= ChipSize * 0.4f;
                }
                else
                {
                    dst.y += ChipSize * 0.3f; // 移動した分補正
                }
            } else {
                // Diagonal shots are pulled back toward the player by 0.6 chip in x and 0.5 chip
                // in y.
                dst.x -= sign.Col * ChipSize * 0.6f;
                dst.y += sign.Row * ChipSize * 0.5f;
            }

            if (!isHit) {
                if (player.Loc.Row == destinationLoc.Row) {
                    // 横軸に矢が飛ぶので、終点x座標を補正
                    dst.x -= sign.Col * ChipSize * 0.4f;
                } else if (player.Loc.Col == destinationLoc.Col) {
                    // On the same column, a miss moves the end by 0.4 chip when the destination
                    // row is larger and by 0.5 chip otherwise.
                    if (player.Loc.Row < destinationLoc.Row) {
                        dst.y += sign.Row * ChipSize * 0.4f;
                    } else {
                        dst.y += sign.Row * ChipSize * 0.5f;
                    }
                } else {
                    dst.x -= sign.Col * ChipSize * 0.5f;
                    dst.y += sign.Row * ChipSize * 0.5f;
                }
            }

            // Clamping comes after all corrections, so the corrected end point is what gets
            // clamped.
            dst = Utils.ClampInScreen(src, dst);

            yield return CAction.ShootArrow(src, dst, arrowDir, arrowImageId);
        }

        private static Vector3 GetArrowInitialPosition(Player player)
        {
            // 矢の射出ポイントは画像をみながら、目視で調整した
            int x = 0;
            int y = 0;

            switch (player.Dir) {
            case Dir.U:
                x = -6;
                y = -18;
                break;
            case Dir.L:
                x = 17;
                y = -6;
                break;
            case Dir.R:
                x = -17;
                y = 1;
                break;
            case Dir.UL:
                x = 9;
                y = -13;
                break;
            case Dir.UR:
                x = -17;
                y = -11;
                break;
            case Dir.D:
                x = 6;
                y = 10;
                break;
            case Dir.DL:
                x = 10;
                y = 1;
                break;
            case Dir.DR:
                x = -12;
                y = 13;
                break;
            }

            // Offsets are in sprite dots converted by Dot2Size and added to ActualPosition; an
            // unlisted direction uses no offset.
            return player.ActualPosition + new Vector3(Utils.Dot2Size(x), Utils.Dot2Size(y));
        }
    }
}
