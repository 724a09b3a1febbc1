namespace BrateVo.DotRike
{
    using GeneratedCommon.Data;
    using WelneLio.ComponentModel;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// AdventureResultSelectionContentのモデル
    /// </summary>
    public class AdventureResultSelectionContentModel : DisposeOnDetachingBindableBase
    {
        /// <summary>
        /// Backing storage for the notifying property, passed by ref to SetProperty.
        /// </summary>
        private struct NotifyRecord
        {
            public bool IsProtected;
        }

        private DungeonMaster _dungeonMaster;
        private NotifyRecord _value;

        /// <summary>
        /// Cached event args so each protection change does not allocate a new instance.
        /// </summary>
        private static readonly PropertyChangedEventArgs IsProtectedProperty = new PropertyChangedEventArgs(nameof(IsProtected));

        public AdventureResult AdventureResult { get; private set; }
        /// <summary>
        /// The result must not be null, and neither may its dungeon and character masters, because
        /// both are read here.
        /// </summary>
        public AdventureResultSelectionContentModel(int rank, AdventureResult result, bool isNew)
        {
            this.Rank = rank;
            this.AdventureResult = result;
            this.IsNew = isNew;
            _dungeonMaster = result.DungeonMaster;
            this.CharacterImageId = result.CharacterMaster.ImageId;
        }

        /// <summary>
        /// The subscription is made on first attach and added to Disposables, so it lives only
        /// while the model is attached. IsProtected is read from the result on attach and kept in
        /// step by ProtectedChanged events.
        /// </summary>
        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();

            this.IsProtected = this.AdventureResult.IsProtected;

            // Reflect the result from the result object.
            this.Disposables.Add(this.AdventureResult.ProtectedChanged.Subscribe(value => this.IsProtected = this.AdventureResult.IsProtected));
        }

        /// <summary>
        /// 順位.
        /// </summary>
        public int Rank { get; private set; }

        /// <summary>
        /// 使用キャラクター画像ID.
        /// </summary>
        public int CharacterImageId { get; private set; }

        /// <summary>
        /// タイムアタックダンジョンか.
        /// </summary>
        public bool IsTimeAttack => _dungeonMaster.IsTimeAttack;

        /// <summary>
        /// 得点.
        /// </summary>
        public int Score => this.AdventureResult.Score;

        /// <summary>
        /// かかった時間.
        /// </summary>
        public TimeSpan Time => new TimeSpan(0, 0, this.AdventureResult.ElapsedSeconds);

        /// <summary>
        /// 結果の表示内容.
        /// </summary>
        public string ResultContent => this.AdventureResult.ResultContent.Replace("\r", "").Replace("\n", "");

        /// <summary>
        /// 新規結果か.
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// 経過時間.
        /// </summary>
        public string ElapsedTime
        {
            get
            {
                // The value is negative for past results. For example, a result from 3 days ago
                // gives about -3 days.
                var pastDays = this.AdventureResult.Date - DateTimeOffset.UtcNow;
                // A result time ahead of the local clock would read as the future, so it is shown
                // as zero.
                if (pastDays.Ticks > 0) // Consider clock mismatch
                {
                    pastDays = TimeSpan.Zero;
                }
                else if (pastDays.TotalDays < -99) // Result limits up to 99 days
                {
                    // Anything older than 99 days is capped, so a 150-day-old result displays as
                    // 99 days.
                    pastDays = new TimeSpan(-99, 0, 0, 0);
                }

                return pastDays.FormatPast();
            }
        }

        /// <summary>
        /// ゲームクリアか.
        /// </summary>
        public bool IsGameClear => this.AdventureResult.ResultType == DungeonResultType.Cleared;

        /// <summary>
        /// 守りの結果か.
        /// </summary>
        public bool IsProtected
        {
            get { return _value.IsProtected; }
            set { this.SetProperty(ref _value.IsProtected, value, IsProtectedProperty); }
        }
    }
}
