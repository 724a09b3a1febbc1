/*
 * Builds the data for the result selection dialog in one of two modes. The ranking constructor
 * takes a dungeon's ranking and a latest result, and picks the title from the time-attack flag.
 * The history constructor joins history and protected items, gives every entry rank 0, and has no
 * latest result. Both chain to the private constructor. It wraps each result in an entry model and
 * finds the entry that matches the latest result by the UTC ticks of its date. All properties are
 * set once, during construction.
 */
namespace BrateVo.DotRike
{
    using GeneratedCommon.Data;
    using BrateVo.DotRike.Game.Children;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// AdventureResultSelectionのモデル
    /// </summary>
    public class AdventureResultSelectionDialogModel : BindableBase
    {
        public AdventureResultSelectionDialogModel(DungeonModel dungeonModel, int dungeonMasterId, AdventureResult adventureResult, MasterRepository masters)
            : this(dungeonModel.RankingStorage.GetRanking(dungeonMasterId), isHistoryMode: false, adventureResult)
        {
            // IsTimeAttack is read from the dungeon master, so history mode leaves it false and
            // uses the plain history title.
            this.IsTimeAttack = masters.GetDungeon(dungeonMasterId).IsTimeAttack;
            this.Title = this.IsTimeAttack ? TermDefinition.AdventureResultSelectionDialog.ClearTimeTitle : TermDefinition.AdventureResultSelectionDialog.Title;
        }

        public AdventureResultSelectionDialogModel(DungeonModel dungeonModel)
            : this(dungeonModel.RankingStorage.GetHistory().Concat(dungeonModel.RankingStorage.GetProtectedItems()), isHistoryMode: true, null) 
        {
            // The title is set after the chained constructor has filled the entries.
            this.Title = TermDefinition.AdventureResultSelectionDialog.History;
        }

        private AdventureResultSelectionDialogModel(IEnumerable<AdventureResult> rankings, bool isHistoryMode, AdventureResult adventureResult)
        {
            // In history mode adventureResult is null, so no summary is shown and IsGameOver is
            // false.
            this.ShowLatelyResult = adventureResult != null;
            this.IsGameOver = adventureResult != null && adventureResult.ResultType == DungeonResultType.GameOver;

            // ShowLatelyResult is tested first, so adventureResult is never dereferenced when it
            // is null. An entry is marked new when its date ticks equal those of the latest
            // result.
            this.ContentModels = rankings.Select(x => new AdventureResultSelectionContentModel(
                isHistoryMode ? default(int) : x.Rank, x, this.ShowLatelyResult && x.Date.UtcTicks == adventureResult.Date.UtcTicks)).ToArray();

            // If no entry matches, LatelyRank stays null and CharacterImageId stays 0, and the
            // dialog shows "outside the ranking".
            var latelyModel = this.ContentModels.FirstOrDefault(x => this.ShowLatelyResult && x.AdventureResult.Date.UtcTicks == adventureResult.Date.UtcTicks);
            if (latelyModel != null)
            {
                // Score and time come from the passed result, while rank and image come from the
                // matching entry.
                this.LatelyScore = adventureResult.Score;
                // For example, 125 elapsed seconds give a TimeSpan of 2 minutes 5 seconds.
                this.LatelyTime = new System.TimeSpan(0, 0, adventureResult.ElapsedSeconds);
                this.LatelyRank = latelyModel.Rank;
                this.CharacterImageId = latelyModel.CharacterImageId;
                this.IsStartFromCheckpoint = adventureResult.IsStartFromCheckpoint;
            }
        }

        /// <summary>
        /// 冒険結果のコンテンツのモデル配列.
        /// </summary>
        public AdventureResultSelectionContentModel[] ContentModels { get; private set; }

        /// <summary>
        /// 冒険結果を表示するか.
        /// </summary>
        public bool ShowLatelyResult { get; private set; }

        /// <summary>
        /// 使用キャラクター画像ID.
        /// </summary>
        public int CharacterImageId { get; private set; }

        /// <summary>
        /// 直近冒険結果順位.
        /// </summary>
        public int? LatelyRank { get; private set; }

        /// <summary>
        /// 直近冒険結果の得点.
        /// </summary>
        public int LatelyScore { get; private set; }

        /// <summary>
        /// 直近冒険結果の時間.
        /// </summary>
        public System.TimeSpan LatelyTime { get; private set; }

        /// <summary>
        /// 表示タイトル.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// タイムアタックダンジョンか
        /// </summary>
        public bool IsTimeAttack { get; private set; }

        /// <summary>
        /// ゲームオーバーか
        /// </summary>
        public bool IsGameOver { get; private set; }

        /// <summary>
        /// 連続チャレンジから開始したか
        /// </summary>
        public bool IsStartFromCheckpoint { get; private set; }
    }
}
