/*
 * Data model of a suspended run, which DungeonInterruptionStorage writes to and reads from
 * interruption.json. DungeonInterruptionData is the root, and the player, each trap, each tip and
 * each enemy have their own record. Items are carried as ItemInterruptionData, which wraps an Item
 * with its Loc, discovery, mimic and identification state. Positions are stored as int Loc values
 * and masters as int ids. SetRepository attaches the masters to the player's carried items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A suspended run: everything needed to rebuild the dungeon where the player left it.
    /// Version is the data version the reader checks.
    /// </summary>
    public class DungeonInterruptionData
    {
        /// <summary>
        /// Neither JsonFileStorage.Read nor Debug_Deserialize checks Version.
        /// DungeonInterruptionStorage.DataVersion is 18, and a record with any other value is still
        /// returned as read.
        /// </summary>
        public int Version { get; set; }

        public int DungeonId { get; set; }

        public int PlayerCharacterMasterId { get; set; }

        /// <summary>
        /// The game logic's random state is kept as raw bytes, unlike FloorGenerationRandomSeed,
        /// which is a single int.
        /// </summary>
        public byte[] GameLogicRandomState { get; set; }

        public int FloorGenerationRandomSeed { get; set; }

        public int DungeonTurnCount { get; set; }

        public int FloorTurnCount { get; set; }

        public int FloorNumber { get; set; }

        public int ElapsedTime { get; set; }

        public int[] LapRecordsSeconds { get; set; }

        public bool IsStartFromCheckpoint { get; set; }

        public int? EnemyHouseRoomNo { get; set; }

        public bool EnemyHouseVisited { get; set; }

        public int[] Minimap { get; set; }

        public int InitialItemIdCounter { get; set; }

        public int ItemIdCounter { get; set; }

        public ItemInterruptionData[] ItemInterruptionDataArray { get; set; }

        public TrapInterruptionData[] TrapInterruptionDataArray { get; set; }

        public TipsInterruptionData[] TipsInterruptionDataArray { get; set; }

        public EnemyInterruptionData[] EnemyInterruptionDataArray { get; set; }

        public PlayerInterruptionData PlayerInterruptionData { get; set; }

        /// <summary>
        /// These are plain int arrays, whereas SyncResult keeps EnemyAchievements and
        /// ItemAchievements as lists of gallery records.
        /// </summary>
        public int[] EnemyAchievements { get; set; }

        public int[] ItemAchievements { get; set; }

        public int EnemyCrystalDropCountdownCounter { get; set; }
    }

    public class PlayerInterruptionData
    {
        public int Loc { get; set; }

        public Dir Dir { get; set; }

        public int Hp { get; set; }

        public int MaxHp { get; set; }

        public int[] StatusData { get; set; }

        public int Satiety { get; set; }

        public int MaxSatiety { get; set; }

        public int SatietyInternal { get; set; }

        public int Power { get; set; }

        public int MaxPower { get; set; }

        public int Exp { get; set; }

        public int Gold { get; set; }

        public ItemInterruptionData[] Items { get; set; }

        /// <summary>
        /// Ids of entries in Items, which EquippedItems matches against Item.Id.
        /// </summary>
        public int[] EquipmentItemIds { get; set; }

        public int[] IdentifiedItemMasterIds { get; set; }

        public bool IsSkinDiving { get; set; }

        public int HpNaturalHealingFraction { get; set; }

        public int? DoubleSpeedStep { get; set; }

        public bool ItemSortedOnTurn { get; set; }

        public bool IsBoosting { get; set; }

        public int? EquippedHeadgearMasterId { get; set; }

        public SealType? Sealing { get; set; }

        public int? ContinueCount { get; set; }

        /// <summary>
        /// (int)CauseType &lt;&lt; 16 | the master id of what caused the death.
        /// </summary>
        public int? DeathReason { get; set; }

        /// <summary>
        /// The carried items that are equipped.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<Item> EquippedItems
        {
            get
            {
                // Null arrays count as empty. Both arrays are taken when the getter runs, but the
                // filtering is deferred and runs again on each enumeration.
                var ids = EquipmentItemIds ?? new int[0];
                // The order follows Items, not EquipmentItemIds. For example, Items with ids 4, 7
                // and 9 and EquipmentItemIds [9, 4] yield item 4, then item 9.
                return (Items ?? new ItemInterruptionData[0]).Select(x => x.Item).Where(x => ids.Contains(x.Id));
            }
        }

        internal void SetRepository(MasterRepository masters)
        {
            // Only the carried Items get the masters here, and a null Items array is treated as
            // empty.
            foreach (var item in Items ?? new ItemInterruptionData[0])
            {
                item.Item.SetRepository(masters);
            }
        }
    }

    public class ItemInterruptionData
    {
        /// <summary>
        /// These values are set once, by the constructor, whose parameter names match the property
        /// names one to one.
        /// </summary>
        public Item Item { get; private set; }

        public int Loc { get; private set; }

        public bool IsDiscovered { get; private set; }

        public int? MimicEnemyId { get; private set; }

        public ItemIdentificationState ItemIdentificationState { get; private set; }

        public Ability TemporaryAbility { get; private set; }

        public ItemInterruptionData(Item item, int loc, bool isDiscovered, int? mimicEnemyId, ItemIdentificationState itemIdentificationState, Ability temporaryAbility)
        {
            Item = item;
            Loc = loc;
            IsDiscovered = isDiscovered;
            MimicEnemyId = mimicEnemyId;
            ItemIdentificationState = itemIdentificationState;
            TemporaryAbility = temporaryAbility;
        }
    }

    public class EnemyInterruptionData
    {
        public int Loc { get; set; }

        public Dir Dir { get; set; }

        public int Hp { get; set; }

        public int MaxHp { get; set; }

        public int[] StatusData { get; set; }

        public int EnemyId { get; set; }

        public int OffenseCorrection { get; set; }

        public int FollowLoc { get; set; }

        public StrategyType StrategyType { get; set; }

        /// <summary>
        /// A stolen item uses the same record as floor and carried items, so it keeps its Loc and
        /// identification state.
        /// </summary>
        public ItemInterruptionData StolenItem { get; set; }

        public bool IsLooted { get; set; }

        public int ExpBonus { get; set; }
    }

    public class TrapInterruptionData
    {
        public int TrapId { get; set; }

        public int Loc { get; set; }

        public bool IsDiscovered { get; set; }
    }

    public class TipsInterruptionData
    {
        public int TipsId { get; set; }

        public int Loc { get; set; }
    }
}
