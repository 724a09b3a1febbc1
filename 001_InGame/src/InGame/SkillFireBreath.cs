/*
 * Plays an enemy's fire-breath attack. A chain of growing, accelerating flame sprites travels from
 * the enemy toward the first character in front of it, then rolled fire damage is dealt while the
 * flames are destroyed. Apply only locates the target and returns the Anim_FireBreath coroutine,
 * which the caller must iterate. Flames are created in CreateFire, collected in a list and then
 * destroyed one by one in Anim_GoOutFire.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace InGame
{
    public class SkillFireBreath : SkillBase
    {
        protected override SkillDamageAttribute DamageAttributes { get { return SkillDamageAttribute.Fire; } }

        public SkillFireBreath(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        // Object管理
        /// <summary> 火を生成し、リストに格納する </summary>
        GameObject CreateFire(GameObject prefab, float scaleFactor) {
            // Each flame is a new instance parented under SpriteStudioView. The x and y scale are
            // the global SpriteStudio scale times the current growth factor, and the z scale is
            // left at 1.
            GameObject fire = UnityEngine.Object.Instantiate<GameObject>(prefab);
            fire.transform.SetParent(Global.SpriteStudioView);
            float s = Config.SpriteStudioScale * scaleFactor;
            fire.transform.localScale = new Vector3(s, s, 1);

            return fire;
        }

        /// <summary> 火を消す演出が終わるまで待つ </summary>
        IEnumerator Anim_GoOutFire(List<GameObject> fires) {
            // The flames stay on screen for 0.3 s before removal, then are destroyed in creation
            // order, which is from the mouth outward.
            yield return new WaitForSeconds(0.3f);
            
            foreach(var fire in fires) {
                UnityEngine.Object.Destroy(fire);
                yield return new WaitForSeconds(0.004f);
            }
        }

        // ブレス演出実装
        IEnumerator Anim_FireBreath(CharacterBase enemy, CharacterBase target, MainSystem sys) {

            // 予備動作開始のシグナル
            enemy.PlayAttack();

            // 口をあけたフレームまで待つ
            yield return enemy.WaitAnimation(6);
            // エフェクト用変数
            var prefab = AssetBundleAssetLoader.Load<GameObject>("SpriteStudio/effect_specials/effect_firebreath_Control");
            var src = enemy.Loc;
            var dst = target.Loc;
            var srcPos = src.ToPosition();
            var dstPos = dst.ToPosition();
            // Example: with a 60-unit map chip, d starts at 12 and maxD is 20.
            float d = Config.ActualMapChipSize / 5f; // 初速
            float maxD = Config.ActualMapChipSize / 3f; // 最高速

            int sx = Math.Sign(target.Loc.Col - enemy.Loc.Col);
            // The row sign is negated when turned into a y step, so a target on a larger row moves
            // the flame toward smaller y. Example: enemy at row 3 col 2 and target at row 5 col 2
            // give sx 0 and sy -1, so dx is 0 and dy is -d.
            int sy = -Math.Sign(target.Loc.Row - enemy.Loc.Row);
            float dx = sx * d;
            float dy = sy * d;
            // 上方向への攻撃は奥行きが少し圧迫感を出してしまうので、少しZを伸ばす
            float dz = sy * 0.001f;
            // Growth runs 0.5, 0.7, 0.9 and then caps at 1, so flames reach full size after three
            // steps.
            float scaleFactor = 0.5f;
            float scaleStep = 0.2f;

            var pos = enemy.Position;
            if(src.Row == dst.Row) {

                // 画面端のキャラの場合、画面外にエフェクトの一部が出てしまうことがあるので、
                // キャラクター画像の後ろにエフェクトを出す
                pos.z = 1;
            }
            if(sx != 0) {
                pos.x += sx * Config.ActualMapChipSize / 2f;
            }
            if(sy != 0) {
                // キャラクター画像がサイズアップしている関係で、尻尾もしっかり追従するよう少し多めにずらす
                pos.y += sy * Config.ActualMapChipSize / 3f;
            }
            // エフェクト画像の「上」基準の特性上、「目の前に投げる」場合はキャラクター中心から少し上に投げるといい感じに行く
            bool isUpTarget = src.Row < dst.Row && src.Col != dst.Col;
            bool isDiagonal = src.Row != dst.Row && src.Col != dst.Col;
            if(src.Row == dst.Row) {
                // 横
                // 横から見ないと重なって見映えが悪くなるので、気持ち上下ずらす
                pos.x += sx * Config.ActualMapChipSize / 4f;
                pos.y += Config.ActualMapChipSize / 5f;
            } else if (isUpTarget) {
                // 斜め or 上
                pos.y += Config.ActualMapChipSize / 5f;
                dx *= 0.8f;
                dy *= 0.8f;
            }
            if (target.Loc.Row < enemy.Loc.Row) {
                pos.z += 0.001f;
            }

            sys.Play(BrateVo.DotRike.ResourceModel.SoundEffects.EnemyFireBreath);
            int step = 0;
            List<GameObject> fires = new List<GameObject>();
            var stop = false;
            var distanceThreshold = Utils.GameScreenRadius();
            while(true) {
                var dst2d = new Vector2(dstPos.x, dstPos.y);
                var pos2d = new Vector2(pos.x, pos.y);
                // A flame is spawned, and the 0.02 s wait taken, only when the current point is
                // within the screen radius of the destination. Points farther out are stepped over
                // without drawing anything.
                if (Vector2.Distance( dst2d, pos2d ) <= distanceThreshold) {
                    // 火を出す
                    var fire = CreateFire(prefab, scaleFactor);
                    fires.Add(fire);
                    fire.transform.position = pos;
                    yield return new WaitForSeconds(0.02f);
                }

                // 動かす
                pos.x += dx;
                pos.y += dy;
                pos.z += dz;

                // 重力
                if (src.Row == dst.Row) {
                    // 行が同じ場合、スタート位置に対して少し起動線よりやや下に吐く
                    if (pos.y > srcPos.y) {
                        pos.y -= Config.ActualMapChipSize / 7f;
                    }
                } else if (src.Row < dst.Row && step < 3) {
                    // 下向き時のみ
                    // 攻撃がめり込み気味なので、最初は少し下方向に吐く。
                    pos.y -= Config.ActualMapChipSize / 7f;
                }

                // 到着
                if(stop) { break; }
                // 行が異なり、終点を行き過ぎたなら到着
                if (src.Row != dst.Row && (dstPos.y - srcPos.y) * (dstPos.y - pos.y) < 0) {
                    stop = true;
                }
                // 列が異なり、終点を行き過ぎたなら到着
                if (src.Col != dst.Col && (dstPos.x - srcPos.x) * (dstPos.x - pos.x) < 0) {
                    stop = true;
                }

                // 大きくする
                scaleFactor = Math.Min(1, scaleFactor + scaleStep);

                // 早くする
                var d2 = isDiagonal ? 0.7f : 2;
                // Speed grows by 2 per step on straight lines and by 0.7 on diagonals, up to maxD.
                // Example: 12, 14, 16, 18, 20 with a 60-unit chip.
                d = Math.Min(maxD, d + d2);
                dx = sx * d;
                dy = sy * d;

                step++;
            };

            // 当たった
            var dam = RandomRangeDamage(Value1, Value2, sys.Random);
            yield return sys.Parallel( DamageFixed(target, dam, enemy, sys), Anim_GoOutFire(fires) );
            enemy.PlayWalk();
        }

        // 使われたときの処理。
        // これを実行したあとにダメージとかが処理される
        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys) {
            // Range int.MaxValue looks along the sender's facing direction with no distance limit.
            // The assert requires that some character is found.
            var f = sys.FindFrontCharacter(sender.Loc, sender.Dir, int.MaxValue);
            Assert.IsNotNull(f.Target);

            return Anim_FireBreath(sender, f.Target, sys);
        }
    }
}
