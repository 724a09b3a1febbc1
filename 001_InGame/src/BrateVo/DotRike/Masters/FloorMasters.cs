using System.Collections.Generic;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A floor of a dungeon and the setting it is built from; the enemy, item and trap settings
    /// may differ from SettingId.
    /// </summary>
    public class FloorMaster
    {
        public int Id { get; private set; }

        public int SettingId { get; private set; }

        public int? FloorEnemySettingId { get; private set; }

        public int? FloorItemSettingId { get; private set; }

        public int? FloorTrapSettingId { get; private set; }
    }

    /// <summary>
    /// How a floor is built: its size, rooms, what is placed and how much, the monster house,
    /// or a fixed map.
    /// </summary>
    public class FloorSettingMaster
    {
        public int Id { get; internal set; }

        public int FloorRowSize { get; internal set; }

        public int FloorColSize { get; internal set; }

        public int FloorRoomMinCount { get; internal set; }

        public int FloorRoomMaxCount { get; internal set; }

        public int PlaceEnemyMinCount { get; internal set; }

        public int PlaceEnemyMaxCount { get; internal set; }

        public int PlaceItemMinCount { get; internal set; }

        public int PlaceItemMaxCount { get; internal set; }

        public int PlaceTrapMinCount { get; internal set; }

        public int PlaceTrapMaxCount { get; internal set; }

        /// <summary>
        /// Percent chance of a monster house on the floor.
        /// </summary>
        public int MHProbability { get; internal set; }

        public int MHPlaceEnemyMinCount { get; internal set; }

        public int MHPlaceEnemyMaxCount { get; internal set; }

        public int MHPlaceItemMinCount { get; internal set; }

        public int MHPlaceItemMaxCount { get; internal set; }

        public int MHPlaceTrapMinCount { get; internal set; }

        public int MHPlaceTrapMaxCount { get; internal set; }

        public int DiggingRate { get; internal set; }

        public int WaterRate { get; internal set; }

        public int MapChipId { get; internal set; }

        public bool IsSpotlight { get; internal set; }

        public int? FixedFloorId { get; internal set; }

        public FixedFloorMaster FixedFloorMaster { get; internal set; }

        public IEnumerable<FloorPrearrangedEnemy> FloorPrearrangedEnemies { get; internal set; }

        /// <summary>
        /// Items always placed on the floor.
        /// </summary>
        public int[] ItemMasterIds { get; internal set; }

        public IEnumerable<ItemMaster> ItemMaster { get; internal set; }
    }

    public class FloorPrearrangedEnemy
    {
        public int EnemyMasterId { get; private set; }

        public int Probability { get; private set; }
    }

    /// <summary>
    /// A hand-made floor. Each data string is a grid of comma-separated cells, one line per row.
    /// </summary>
    public class FixedFloorMaster
    {
        public int Id { get; private set; }

        public string MapData { get; private set; }

        public string EnemyData { get; private set; }

        public string ItemData { get; private set; }

        public string TrapData { get; private set; }

        public string TipsData { get; private set; }
    }

    public class FloorEnemyMaster
    {
        public int SettingId { get; private set; }

        public int EnemyId { get; private set; }

        public int Probability { get; private set; }
    }

    public class FloorItemMaster
    {
        public int SettingId { get; private set; }

        public int ItemId { get; private set; }

        public ItemMaster ItemMaster { get; internal set; }

        public int Probability { get; private set; }
    }

    public class FloorTrapMaster
    {
        public int SettingId { get; private set; }

        public int TrapId { get; private set; }

        public int Probability { get; private set; }
    }

    /// <summary>
    /// The setting used for a floor whose setting is missing from the data.
    /// </summary>
    public static class DefaultMasterCreator
    {
        public static FloorSettingMaster CreateFloorSettingMaster()
        {
            return new FloorSettingMaster
            {
                FloorRowSize = 32,
                FloorColSize = 48,
                FloorRoomMinCount = 4,
                FloorRoomMaxCount = 8,
                PlaceEnemyMinCount = 3,
                PlaceEnemyMaxCount = 5,
                PlaceItemMinCount = 3,
                PlaceItemMaxCount = 6,
                PlaceTrapMinCount = 0,
                PlaceTrapMaxCount = 2,
                DiggingRate = 3,
            };
        }
    }
}
