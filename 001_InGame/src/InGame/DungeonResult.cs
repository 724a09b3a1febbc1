/*
 * Immutable result of a dungeon run, holding the result type, the adventure result, the equipped,
 * cursed-equipped and baggage items, and the gallery achievements. Play time is read from the
 * adventure result rather than stored.
 */
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// ダンジョンの探索結果を表す。
    /// </summary>
    public readonly struct DungeonResult
    {
        /// <summary>
        /// ダンジョンの結果のタイプ。
        /// </summary>
        public DungeonResultType ResultType { get; }
        /// <summary>
        /// 冒険の結果。
        /// </summary>
        public AdventureResult AdventureResult { get; }
        /// <summary>
        /// 装備しているアイテムのID。
        /// </summary>
        public int[] EquippedItemIds { get; }
        /// <summary>
        /// 鞄に入れているアイテム。
        /// </summary>
        public Item[] BaggageItems { get; }
        /// <summary>
        /// 外れなかった装備品
        /// </summary>
        public int[] CursedEquippedItemIds { get; }
        /// <summary>
        /// 図鑑に保存するデータ一覧。
        /// </summary>
        public GalleryAchievement[] GalleryAchievements { get; }
        /// <summary>
        /// ダンジョンのプレイ時間。AdventureResult.ElapsedSecondsと等価。
        /// </summary>
        public int DungeonPlayTimeSeconds => AdventureResult.ElapsedSeconds;

        public DungeonResult(DungeonResultType resultType, AdventureResult adventureResult, int[] equippedItemIds,
            int[] cursedEquippedItemIds, Item[] baggageItems, GalleryAchievement[] galleryAchievements)
        {
            // Zeroes the struct first so every field is definitely assigned before the
            // auto-properties are set.
            this = default;
            ResultType = resultType;
            AdventureResult = adventureResult;
            EquippedItemIds = equippedItemIds;
            CursedEquippedItemIds = cursedEquippedItemIds;
            BaggageItems = baggageItems;
            GalleryAchievements = galleryAchievements;
        }
    }
}
