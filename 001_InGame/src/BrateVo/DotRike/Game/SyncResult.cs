/*
 * Plain data of the player's save, written whole to syncresult.json by GameModel.Save and read
 * back by LoadSyncResult, along with small record types for its entries. Every list starts empty,
 * so the new SyncResult that GameModel uses when no file exists, after a delete, or when Replace
 * gets null needs no null checks on its lists. Masters are referred to only by int ids. After each
 * load, GameModel.Refresh has the models reread this data; UserRepository.Refresh, for one, copies
 * ExpeditionCompleteInstantlyLog from it.
 */
using System;
using System.Collections.Generic;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Game
{
    /// <summary>
    /// The player's save: everything kept between plays except the options, the suspended run
    /// and the replays.
    /// </summary>
    public class SyncResult
    {
        public int Gold { get; set; }

        public int Medal { get; set; }

        public int ItemIdCounter { get; set; }

        public List<Item> BaggageItems { get; set; } = new List<Item>();

        public List<Item> StorehouseItems { get; set; } = new List<Item>();

        /// <summary>
        /// The entries are nullable ints, so a position in this list can hold no item id.
        /// </summary>
        public List<int?> EquippedItemIds { get; set; } = new List<int?>();

        public List<int> HeadgearItemMasterIds { get; set; } = new List<int>();

        public List<EquippedHeadgear> EquippedHeadgears { get; set; } = new List<EquippedHeadgear>();

        public bool IsStorehouseExtended { get; set; }

        public DateTimeOffset? LastBreadDate { get; set; }

        public List<int> UnlockedCharacterIds { get; set; } = new List<int>();

        public int? LatestSelectedCharacterId { get; set; }

        public List<DungeonRecord> Dungeons { get; set; } = new List<DungeonRecord>();

        public List<AdventureResult> History { get; set; } = new List<AdventureResult>();

        public List<int> OpenedDungeonRewardIds { get; set; } = new List<int>();

        public List<int> OpenedTimeAttackRewardIds { get; set; } = new List<int>();

        public bool IsTutorialCleared { get; set; }

        public bool IsOpeningRead { get; set; }

        public bool IsEndingRead { get; set; }

        /// <summary>
        /// The total is kept in seconds in an int, which holds up to 2,147,483,647 seconds, about
        /// 68 years of play.
        /// </summary>
        public int TotalDungeonPlayTimeSeconds { get; set; }

        public List<GalleryAchievementEnemy> EnemyAchievements { get; set; } = new List<GalleryAchievementEnemy>();

        public List<GalleryAchievementItem> ItemAchievements { get; set; } = new List<GalleryAchievementItem>();

        public List<int> FavoriteMonsters { get; set; } = new List<int>();

        public List<int> OpenedGalleryGiftIds { get; set; } = new List<int>();

        /// <summary>
        /// Products whose purchase was confirmed (by the store, or paid in gold or medals).
        /// </summary>
        public List<int> PurchasedProductIds { get; set; } = new List<int>();

        public List<int> BoughtOnceShopIds { get; set; } = new List<int>();

        public List<bool> WatchedAds { get; set; } = new List<bool>();

        public DateTimeOffset? AdCampaignEnd { get; set; }

        public bool IsBoosting { get; set; }

        public bool IsAcquiredTrophy { get; set; }

        public bool IsReviewed { get; set; }

        public List<int> OpenedOneTimeGiftIds { get; set; } = new List<int>();

        public DateTimeOffset? LastDailyGiftDate { get; set; }

        public int FairyDramaCount { get; set; }

        public int HintDramaCount { get; set; }

        public CurrentExpedition CurrentExpedition { get; set; }

        public int FreeExpeditionTicket { get; set; }

        public int PurchasedExpeditionTicket { get; set; }

        public List<ExpeditionRecord> Expeditions { get; set; } = new List<ExpeditionRecord>();

        /// <summary>
        /// UserRepository.Refresh sets this into an InventoryItem. With no Equals override, every
        /// reload that holds a log brings a new instance, and so a change notice, even when
        /// DateTime and Count are unchanged.
        /// </summary>
        public ExpeditionCompleteInstantlyLog ExpeditionCompleteInstantlyLog { get; set; }

        public List<ReadRecord> ReadDramas { get; set; } = new List<ReadRecord>();

        public List<ReadRecord> ReadTips { get; set; } = new List<ReadRecord>();
    }

    /// <summary>
    /// Pairs a character master id with a headgear item master id; EquippedHeadgears holds one such
    /// pair per entry.
    /// </summary>
    public class EquippedHeadgear
    {
        public int CharacterMasterId { get; set; }

        public int ItemMasterId { get; set; }
    }

    /// <summary>
    /// What the player did in one dungeon.
    /// </summary>
    public class DungeonRecord
    {
        public int DungeonMasterId { get; set; }

        public bool IsUnlocked { get; set; }

        public bool IsSeen { get; set; }

        public int PlayCount { get; set; }

        public int ClearCount { get; set; }

        public int CompletedFloorNumber { get; set; }

        /// <summary>
        /// Holds one flag per achievement type. A key missing from the dictionary and a key set to
        /// false are two distinct states.
        /// </summary>
        public Dictionary<DungeonAchievementType, bool> Achievement { get; set; } = new Dictionary<DungeonAchievementType, bool>();

        /// <summary>
        /// The seals kept by the best clear, or null before the first clear.
        /// </summary>
        public SealType? Sealed { get; set; }

        public Checkpoint Checkpoint { get; set; }

        /// <summary>
        /// Ranking keeps whole AdventureResult entries for this dungeon, the same type that History
        /// keeps across all dungeons.
        /// </summary>
        public List<AdventureResult> Ranking { get; set; } = new List<AdventureResult>();
    }

    public class ExpeditionRecord
    {
        public int ExpeditionMasterId { get; set; }

        public int FinishedCount { get; set; }
    }

    public class ExpeditionCompleteInstantlyLog
    {
        public DateTimeOffset DateTime { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// A read entry is identified by Category, Id and CharacterMasterId together. ReadDramas and
    /// ReadTips both store it.
    /// </summary>
    public class ReadRecord
    {
        public int Category { get; set; }

        public int Id { get; set; }

        public int CharacterMasterId { get; set; }
    }
}
