/*
 * Plays a scripted debug summon sequence for the given enemy as a single coroutine. The camera
 * eases to the enemy and the enemy plays its summon action. A scaled black mask fades in over the
 * map, a fixed enemy-type character is created beside the enemy and plays its appear animation,
 * then the mask fades out and the camera eases back. The temporary character and the mask are
 * disposed of only at the very end, so they stay alive for the whole run.
 */
using System;
using System.Collections;
using UnityEngine;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// デバッグの悪魔コールアクション
    /// </summary>
    public class DebugActPlayerSummon : ActPlayerBase
    {
        Enemy _enemy;
        public DebugActPlayerSummon(Player player, Enemy enemy) : base(player)
        {
            _enemy = enemy;
        }

        IEnumerator Wait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }

        IEnumerator CameraMove(Camera camera, float time, Vector3 pos)
        {
            var originalPosition = camera.transform.position;
            // Only x and y follow the target, so the camera keeps its original depth.
            var position = new Vector3(pos.x, pos.y, originalPosition.z);

            yield return CAction.Ease(EaseType.OutQuad, time, originalPosition, position,
                (p) => {
                    camera.transform.position = p;
                });
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // The starting camera position is kept both as the final return point and as the
            // mask's position.
            var cameraOriginalPosition = Camera.main.transform.position;

            // カメラを敵へ移動
            yield return CameraMove(Camera.main, 0.8f, (_enemy.Loc + new Loc(1, 0)).ToPosition());
            yield return Wait(0.5f);
            yield return _enemy.ActionSummon();

            yield return Wait(1f);

            // 画面を暗くして

            // black40x40をとると、始点座標が(-20, -20)になっているので
            // 100倍にしたときにずれていかないように調整
            var mask = UnityUtils.Create(BundlePath.GetBlack40x40(), LayerManager.GetLayer("Map Layer"));
            mask.transform.position = cameraOriginalPosition;
            // The scale works out to 40 * 0.5 * 5.0 = 100, which matches the hundredfold
            // enlargement mentioned in the comment above.
            mask.ScaleBy(40 * 0.5f * 5.0f);

            yield return CAction.EaseFade(mask, EaseType.InQuad, 0, 0.63f, 0.8f);

            yield return Wait(3);

            // 悪魔“は”登場！

            // デバッグ用Test
            var devil = SSCharacter.Create(CharacterType.Enemy, 18);
            var mapDevilLoc1 = _enemy.Loc + new Loc(-2, 0);
            // The appearing character is placed half a map chip left and 0.8 chip up from the tile
            // two columns away from the enemy.
            var devilOffset = new Vector3(-Config.ActualMapChipSize / 2, Config.ActualMapChipSize*0.8f);
            var devilPos = mapDevilLoc1.ToPosition() + devilOffset;
            devil.UpdatePosition(devilPos);
            yield return devil.DevilAppear();
            yield return Wait(0.3f);
            _enemy.PlayWalk();



            yield return CAction.EaseFade(mask, EaseType.InQuad, 0.63f, 0f, 0.8f);

            yield return Wait(0.9f);

            yield return CameraMove(Camera.main, 0.7f, cameraOriginalPosition);

            yield return Wait(0.5f);

            // Cleanup happens only when the coroutine runs to the end.
            devil.Dispose();
            UnityEngine.Object.Destroy(mask);
        }

    }
}
