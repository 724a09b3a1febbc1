/*
 * Builds the floating number and text popups shown over characters in battle, bounces them, then
 * destroys them. The damage, cure, miss and resist entry points create their sprite objects as
 * soon as they are called. Each sprite is scaled by the map chip scale and centred above the
 * character's popup position. The objects are then handed to PopupInternal, whose coroutine runs
 * the bounce only when the caller runs it. A critical hit adds a second coroutine, started on the
 * supplied MainSystem, that bounces the critical image on its own timeline. JumpInCaptureEvent is
 * a separate arc animation that moves the character itself.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// エフェクト処理ヘルパー
    /// </summary>
    public static class EffectAnim
    {
        /// <summary>
        /// ポップアップに出すフォント画像の幅の倍率
        /// </summary>
        private static readonly float[] DigitFontWidthScaleFactors = new float[] { 0.92f, 0.68f, 0.9f, 0.9f, 0.9f, 0.9f, 0.9f, 0.86f, 0.92f, 0.9f };

        /// <summary>
        /// ポップアップ時にキャラから上げるオフセット
        /// </summary>
        private static float GetPopupOffsetY()
        {
            return Utils.Dot2Size(28);
        }

        /// <summary> 表示する数値の出す倍率(見た目合わせのため0.4にしています) </summary>
        private static float FontScale { get { return 0.4f; } }

        /// <summary>
        /// 画像の表示倍率
        /// </summary>
        private static float GetDigitScale()
        {
            // ドット偶数サイズでのポップアップ数値に使われている画像は元のサイズの48pxの文字になっている
            // このサイズが、設定画面から変更により違うサイズになったときに
            // 描画するマップチップのサイズの変更倍率に
            // 見た目を統一させるために余分に掛ける見た目のスケール
            return Utils.CalcMapChipScaleFactor() * FontScale;
        }

        /// <summary>
        /// ダメージ表示の数値をポップアップする
        /// </summary>
        /// <param name="target">celCharacterData</param>
        /// <param name="value">ダメージ値</param>
        public static IEnumerator PopupDamageValue(CharacterBase target, int value, bool isCritical, MainSystem sys)
        {
            // The critical flag also switches the digits to yellow, so a critical hit differs both
            // in colour and in its extra critical image.
            PopupFontColor fontColor = PopupFontColor.White;
            if (isCritical)
            {
                fontColor = PopupFontColor.Yellow;
            }

            float z = 0;
            // This overload needs a non-null sys whenever isCritical is true, because the critical
            // bounce is started on it; the other entry points pass null and never ask for a
            // critical.
            return PopupDigitsInternal(
                target.PopupPosition,
                value,
                isCritical,
                fontColor,
                z,
                sys);
        }

        /// <summary>
        /// ダメージ表示の数値をポップアップする
        /// </summary>
        /// <param name="target">CelCharacterData</param>
        /// <param name="value">ダメージ値</param>
        /// <param name="offset">キャラクター中心点からの文字位置オフセット</param>
        public static IEnumerator PopupDamageValue(CharacterBase target, int value, Vector3 offset, float z)
        {
            // The offset moves the whole number away from the popup position, and z is used
            // unchanged for every digit.
            return PopupDigitsInternal(
                target.PopupPosition + offset,
                value,
                false,
                PopupFontColor.White,
                z,
                null);
        }

        /// <summary>
        /// 回復表示の数値をポップアップする
        /// </summary>
        /// <param name="target">celCharacterData</param>
        /// <param name="value">回復値</param>
        public static IEnumerator PopupCureValue(CharacterBase target, int value)
        {
            float z = 0;
            return PopupDigitsInternal(
                target.PopupPosition,
                value,
                false,
                PopupFontColor.Green,
                z,
                null);
        }

        /// <summary>
        /// 数字のフォント幅を計算する
        /// </summary>
        private static float CalcFontWidth(int digit, float originalFontWidth)
        {
            // The digit indexes the ten-entry width table directly, so only single digits 0 to 9
            // are valid.
            Assert.IsTrue(0 <= digit && digit < 10);
            return originalFontWidth * DigitFontWidthScaleFactors[digit];
        }

        /// <summary> 
        /// ダメージの数値を表示する 
        /// </summary>
        /// 16ドットとそれ以前のドット方式の数値は昔から同じフォント画像を使っているので 
        /// 解像度を1920*1080にしてしまうと小さくなってしまい見づらいため 
        /// 20ドット奇数サイズから新しい画像を使うようにしています。 
        /// 16ドットまでは移行前のマップチップに合わせて描画倍率をあげています。 
        private static IEnumerator PopupDigitsInternal(Vector3 pos, int value, bool isCritical, PopupFontColor fontColor, float z, MainSystem sys)
        {
            // マップチップに合わせて倍率を変更
            float digitScale = GetDigitScale();

            // ドットサイズ48ドットから割合を計算した倍率の数値画像を使っている
            float originalFontWidth = Utils.CalcActualSize(48) * EffectAnim.FontScale;

            var digits = Utils.Digits(value);

            // ポップアップ数値の横幅の合計を求め、全体が中央に来るように表示する
            float fullFontWidth = digits.Select(e => CalcFontWidth(e, originalFontWidth)).Sum();

            // x starts at the centre of the first digit: the left edge is pos.x minus half the
            // total width, and half the first digit's width is added to it. For 10, the widths are
            // 0.68W and 0.92W, so the total is 1.6W and the first centre is pos.x - 0.46W. The
            // loop then adds 0.8W, placing the zero at pos.x + 0.34W, so its right edge is pos.x +
            // 0.8W, which is half the total.
            float x = pos.x + (CalcFontWidth(digits[0], originalFontWidth) - fullFontWidth) * 0.5f;
            var y = pos.y + GetPopupOffsetY();
            UnityEngine.GameObject[] gameObjects = new UnityEngine.GameObject[digits.Length];
            for (int i = 0; i < digits.Length; i++)
            {
                // Each digit gets its own object from an asset chosen by digit and colour, and all
                // of them share one y so PopupInternal can move them together.
                var prefab = UnityUtils.Create(BundlePath.GetPopupDigit(digits[i], fontColor));
                prefab.transform.position = new Vector3(x, y, z);
                prefab.transform.localScale = new Vector3(digitScale, digitScale, 1);
                gameObjects[i] = prefab;

                // 数値の横幅の最後に位置にカーソルがある場合は処理を終了
                if (i + 1 >= digits.Length) break;

                // 一つ数値をずらすオフセットを足してカーソルを前の数値の中心から次の数値の中心に移動させる
                // [10 |1|0|] -> [|1|0|0|]
                x += (CalcFontWidth(digits[i], originalFontWidth) + CalcFontWidth(digits[i + 1], originalFontWidth)) * 0.5f;
            }

            // クリティカル画像のみポップアップ
            if (isCritical)
            {
                // キャラ中央から17ドット上の位置
                var c = Utils.Dot2Size(17);
                // The critical image starts c above the digits, the same offset passed to
                // PopupCritical, so it keeps that gap while it bounces.
                GameObject criticalPrefab = CreateCriticalHitTextImage(pos + new Vector3(0, c));
                // This coroutine runs apart from the returned one, so the critical image finishes
                // and is destroyed on its own schedule.
                sys.StartCoroutine(PopupCritical(y, criticalPrefab, c));
            }

            // The digits are already placed and visible when this method returns; only the bounce
            // and their destruction wait for the caller to run the enumerator.
            return PopupInternal(gameObjects, y, null, 0);
        }

        public static IEnumerator PopupCritical(float initY, GameObject criticalText, float criticalTextOffset)
        {
            // The critical image stays hidden for 0.08 seconds, so it shows up just after the
            // digits start bouncing.
            criticalText.SetActive(false);
            yield return new WaitForSeconds(0.08f);
            criticalText.SetActive(true);

            // Passing null digits makes PopupInternal move and destroy only the critical image.
            yield return PopupInternal(null, initY, criticalText, criticalTextOffset);
        }

        /// <summary>
        /// ダメージの数値をポップアップさせる処理
        /// </summary>
        public static IEnumerator PopupInternal(GameObject[] gameObjects, float initialY,
            GameObject criticalText, float criticalTextOffsetY)
        {
            // The bounce is a fixed-step simulation in raw y units. The negative starting velocity
            // is subtracted, so y rises first, and accel pulls it back down a little more on every
            // step.
            var velocitty = -8.496f;
            var accel = 1.728f;
            var elapsed = 0.0f;
            var y = initialY;
            int frame = 0;

            while (true)
            {
                // The step count follows elapsed time at about 37.9 steps per second (1.25 /
                // 0.033). At most one step runs per rendered frame, so on slow frames the motion
                // falls behind real time instead of skipping ahead.
                if (frame < (int)(elapsed / 0.033f * 1.25f))
                {
                    frame++;
                    y -= velocitty;
                    velocitty += accel;
                    // Reaching the start height clamps y back to it and reverses the velocity at
                    // 45 percent, which gives a smaller bounce. Traced from -8.496: the first arc
                    // peaks at 25.2 after five steps and lands on step 11 with velocity 10.512,
                    // which is reversed to -4.7304. The second arc lands on step 18 with 7.3656,
                    // which is reversed to -3.31452.
                    if (y <= initialY)
                    {
                        velocitty *= -0.45f;
                        y = initialY;
                    }
                    if (gameObjects != null)
                    {
                        for (int i = 0; i < gameObjects.Length; i++)
                        {
                            var pos = gameObjects[i].transform.position;
                            pos.y = y;
                            gameObjects[i].transform.position = pos;
                        }
                    }
                    if (criticalText != null)
                    {
                        var pos = criticalText.transform.position;
                        pos.y = y + criticalTextOffsetY;
                        criticalText.transform.position = pos;
                    }

                    // 着地して十分に減速したら終了
                    if (y == initialY && Mathf.Abs(velocitty) < 3.401f)
                    {
                        // The exact equality can only hold on a landing step, because that is when
                        // y is clamped to initialY. In the trace above the bounce therefore ends
                        // at the second landing, after 18 steps, since 3.31452 is below 3.401.
                        float hang = 0.1f;
                        yield return new WaitForSeconds(hang);
                        if (gameObjects != null) {
                            foreach (var g in gameObjects) {
                                // Every object passed in is destroyed here, so callers must not
                                // use them again after the coroutine finishes.
                                GameObject.Destroy(g);
                            }
                        }
                        if (criticalText != null) {
                            GameObject.Destroy(criticalText);
                        }
                        break;
                    }
                }

                // elapsed only grows between frames, so the first pass through the loop never
                // takes a step.
                elapsed += Time.deltaTime;
                yield return null;
            }
        }

        public static IEnumerator PopupMiss(CharacterBase target)
        {
            return PopupMiss(target, Vector3.zero, 0);
        }

        public static IEnumerator PopupMiss(CharacterBase target, Vector3 offset, float z)
        {
            return PopupTextImage(target, offset, z, BundlePath.GetPopupMiss());
        }

        public static IEnumerator PopupResist(CharacterBase target)
        {
            return PopupTextImage(target, Vector3.zero, 0, BundlePath.GetPopupResist());
        }

        /// <summary> miss, レジストを案内する専用の処理 </summary>
        public static IEnumerator PopupTextImage(CharacterBase target, Vector3 offset, float z, string textImagePath)
        {
            var digitScale = GetDigitScale();
            // As with the digits, the text sits GetPopupOffsetY above the popup position before
            // the caller's offset is added, and z replaces its depth.
            var creatPos = target.PopupPosition + new Vector3(0, GetPopupOffsetY()) + offset;
            creatPos.z = z;
            var gameObject = UnityUtils.Create(textImagePath);
            gameObject.transform.position = creatPos;
            gameObject.transform.localScale = new Vector3(digitScale, digitScale, 1f);
            // The single image bounces from its own starting height and is destroyed at the end,
            // just like the digits.
            return PopupInternal(new[] { gameObject }, creatPos.y, null, 0);
        }

        private static GameObject CreateCriticalHitTextImage(Vector3 position)
        {
            var digitScale = GetDigitScale();
            // The critical image's depth is always set to 0, whatever z the digits use.
            var c_pos= position + new Vector3(0, GetPopupOffsetY());
            c_pos.z = 0;

            var star = UnityUtils.Create(BundlePath.GetPopupCritical());
            star.transform.position = c_pos;
            star.transform.localScale = new Vector3(digitScale, digitScale, 1f);
            return star;
        }

        /// <summary>
        /// 捕獲成功したキャラをジャンプさせる
        /// </summary>
        /// <param name="target"></param>
        public static IEnumerator JumpInCaptureEvent(CharacterBase target)
        {
            // The jump starts 0.9 seconds after the coroutine first runs.
            yield return new WaitForSeconds(0.9f);

            var currentPos = target.Position;
            var elapsed = 0.0f;
            // 一定時間で山なりにジャンプさせる
            while (elapsed < 0.35f)
            {
                elapsed += Time.deltaTime;
                // t runs from 0 to pi over 0.35 seconds, so the sine traces one arc that reaches
                // Dot2Size(30) halfway through and comes back to zero.
                var t = elapsed / 0.35f * Mathf.PI;
                var height = Utils.Dot2Size(30) * Mathf.Sin(t);
                target.Position = new Vector3(currentPos.x, currentPos.y + height, currentPos.z);
                yield return null;
            }

            // The last frame can overshoot 0.35 seconds and make the sine slightly negative, so
            // the starting position is restored exactly.
            target.Position = currentPos;
        }
    }
}
