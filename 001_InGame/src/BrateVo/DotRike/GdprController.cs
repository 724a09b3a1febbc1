/*
 * Decides whether a GDPR consent prompt is needed and, if so, keeps asking until the player
 * agrees. The region from PreciseLocale is matched against a fixed set of European codes, and an
 * unknown region is treated like a listed one. The consent flow is a coroutine wrapped as a Task,
 * so callers can await it. Agreement is stored in the option model, and once it is stored, later
 * calls finish without showing anything.
 */
using System;
using WelneLio;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages.Startup;
using TaskNavigation;
using TaskNavigation.Navigatables.Dialogs;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BrateVo.DotRike
{
    public class GdprController
    {
        /// <summary>
        /// Codes compared with PreciseLocale.GetRegion(). Greece and the UK are listed under both
        /// "EL"/"UK" and their ISO "GR"/"GB".
        /// </summary>
        private static readonly HashSet<string> _eeaRegions = new HashSet<string>
        {
            // 英国 - 現状すでに解除状態になってはいるが、念のためEEAと同様とする
            "UK",
            "GB",
            // オーストリア
            "AT",
            // ベルギー
            "BE",
            // ブルガリア
            "BG",
            // クロアチア
            "HR",
            // キプロス
            "CY",
            // チェコ
            "CZ",
            // デンマーク
            "DK",
            // エストニア
            "EE",
            // フィンランド
            "FI",
            // フランス
            "FR",
            // ドイツ
            "DE",
            // ギリシャ
            "EL",
            "GR",
            // ハンガリー
            "HU",
            // アイルランド
            "IE",
            // イタリア
            "IT",
            // ラトビア
            "LV",
            // リヒテンシュタイン
            "LI",
            // リトアニア
            "LT",
            // ルクセンブルク
            "LU",
            // マルタ
            "MT",
            // オランダ
            "NL",
            // ノルウェー
            "NO",
            // ポーランド
            "PL",
            // ポルトガル
            "PT",
            // ルーマニア
            "RO",
            // スロバキア
            "SK",
            // スロベニア
            "SI",
            // スペイン
            "ES",
            // スウェーデン
            "SE",
            // スイス
            "CH",
            // アイスランド
            "IS",
        };
        
        /// <summary>
        /// ロケーションリクエストを実施した結果がEEAかどうかを返します。
        /// EEAまたは不明の場合trueを返します。
        /// </summary>
        public static bool IsRequestLocationInEeaOrUnknown
        {
            get
            {
                var region = PreciseLocale.GetRegion();
                // A null or empty region is treated as inside the area, so players whose region
                // cannot be determined are still asked.
                return _eeaRegions.Contains(region) || string.IsNullOrEmpty(region);
            }
        }

        /// <summary>
        /// GDPRに対する同意要求をします。
        /// </summary>
        public static Task GdprConsentRequestAsync(DialogGroup dg, GameModel game, CancellationToken ct)
        {
            return TaskHelper.StartCoroutine(GdprConsentRequestIterator(dg, game, ct));
        }

        private static IEnumerator GdprConsentRequestIterator(DialogGroup dg, GameModel game, CancellationToken ct)
        {
            // Both early exits end the coroutine, so the Task completes without any dialog.
            if (!IsRequestLocationInEeaOrUnknown)
            {
                yield break;
            }

            if (game.OptionModel.GetGdprAgreed())
            {
                yield break;
            }

            // The only way out of this loop is agreeing: each refusal shows the retry notice and
            // then the consent dialog again.
            while (true)
            {
                var task = dg.ShowAsync<bool>(new GdprConsentRequestDialogModel(game.Masters));
                yield return task;
                if (task.Result)
                {
                    // Agreement is saved before the loop exits, so the check above skips the
                    // dialog on later calls.
                    game.OptionModel.SetGdprAgreed();
                    break;
                }
                else
                {
                    var message = TermDefinition.GdprController.Retry;
                    // The retry notice is shown with an empty title.
                    yield return dg.ShowAsync("", message);
                }
            }
        }
    }
}
