/*
 * Builds the lap record list: one row per recorded lap, plus a final row in the negative color
 * when the dungeon was not cleared. The rows go into a grid whose per-column count and cell width
 * follow the number of rows, and the total elapsed time is shown as well.
 */
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.UI;
using BrateVo.Drama;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using WelneLio.UI.Controls;

namespace BrateVo.DotRike
{
    public class AdventureResultLapRecordDialogBase : DialogBase, IAudioConsumer, IComposite
    {
        [SerializeField]
        Text _titleText;
        [SerializeField]
        Text _totalTimeLabelText;
        [SerializeField]
        Text _totalTimeValueText;
        [SerializeField]
        GridLayoutGroup _contentLayoutGroup;
        [SerializeField]
        ListView _contentListView;

        /// <summary>
        /// Above this many rows, the per-column count grows past 15 so that every row still fits in
        /// two columns.
        /// </summary>
        const int MaxDisplayCount = 30;

        protected void Initialize()
        {
            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.AdventureResultLapRecordDialog.Title;
            _totalTimeLabelText.text = "TOTAL TIME"; // 直値
        }

        protected void SetContentModels(AdventureResultLapRecordDialogModelBase value)
        {
            // Keeps only the leading positive entries and stops at the first zero or negative one,
            // so {30, 45, 0, 12} gives {30, 45}; a null array gives no laps.
            var lapRecords = value.LapRecordsSeconds.EmptyIfNull().TakeWhile(e => e > 0).ToArray();
            // クリアしていない場合のみ最終ラップのデータを表示
            var recordCount = lapRecords.Length + (value.DungeonCleared ? 0 : 1);
            // For example, 40 rows gives ceil(20.0) = 20 and 31 rows gives 16; 30 rows or fewer
            // use 15.
            var constraintCount = recordCount > MaxDisplayCount ? Mathf.CeilToInt(recordCount / 2f) : 15;
            // Lap numbers start at 1, and the third argument is the row within its column; with 15
            // per column, lap 17 (i = 16) gets 1.
            var models = lapRecords
                .Select((x, i) => new AdventureResultLapRecordContentModel(
                    i + 1,
                    x,
                    i % constraintCount,
                    Color.white))
                .ToList();
            // クリアしていない場合は最終ラップのデータを表示
            if (value.DungeonCleared is false)
            {
                // Its lap number equals recordCount, and its time is the whole elapsed total in
                // seconds with the fraction cut off.
                models.Add(new AdventureResultLapRecordContentModel(
                    recordCount,
                    (int)value.TotalTime.TotalSeconds,
                    (recordCount - 1) % constraintCount,
                    ColorExtensions.ToColor(ColorConstants.NegativeColor)
                    ));
            }
            // リストの各要素のセルサイズ設定
            _contentLayoutGroup.cellSize = recordCount > 15 ? new Vector2(260, 40) : new Vector2(560, 40);
            // The same count is used as the modulus for each row's position, so the grid and the
            // models stay in agreement.
            _contentLayoutGroup.constraintCount = constraintCount;

            // 表示更新
            _contentListView.DataContext = models;
            // The total comes from the model's TotalTime, not from summing the laps.
            _totalTimeValueText.text = value.TotalTime.FormatDigital();
        }
    }
}
