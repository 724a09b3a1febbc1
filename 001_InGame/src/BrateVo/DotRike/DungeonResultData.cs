/*
 * Holds the state of a run that ended, kept until it is settled. Every value is fixed by the
 * constructor except ResultType, which has a public setter. Nulls passed in are stored as they
 * are. SetRepository joins masters only through PlayerInterruptionData; the other references are
 * left as loaded.
 */
namespace BrateVo.DotRike
{
    /// <summary>
    /// A run that ended but was not yet settled (rewards, ranking), kept so that the next start
    /// settles it.
    /// </summary>
    public class DungeonResultData
    {
        public int Version { get; private set; }

        /// <summary>
        /// The only property with a public setter, so the outcome can be changed after the object
        /// is built; all other properties are fixed at construction.
        /// </summary>
        public DungeonResultType ResultType { get; set; }

        public int DungeonId { get; private set; }

        public int DungeonTurnCount { get; private set; }

        public int FloorTurnCount { get; private set; }

        public int FloorNumber { get; private set; }

        public int ElapsedTime { get; private set; }

        /// <summary>
        /// Unlike AdventureResult's constructor, this one keeps a null here as null, so readers
        /// must check for it.
        /// </summary>
        public int[] LapRecordsSeconds { get; private set; }

        public bool IsStartFromCheckpoint { get; private set; }

        /// <summary>
        /// Stored as given; null is not replaced with "".
        /// </summary>
        public string ResultOutlineMessage { get; private set; }

        public Ability BoostAbility { get; private set; }

        public int PlayerCharacterMasterId { get; private set; }

        public PlayerInterruptionData PlayerInterruptionData { get; private set; }

        public GalleryAchievement[] GalleryAchievements { get; private set; }

        public int InitialItemIdCounter { get; private set; }

        public DungeonReplayData DungeonReplayData { get; private set; }

        public DungeonResultData(int version, DungeonResultType resultType, int dungeonId, int dungeonTurnCount,
            int floorTurnCount, int floorNumber, int elapsedTime, int[] lapRecordsSeconds, bool isStartFromCheckpoint,
            string resultOutlineMessage, Ability boostAbility, int playerCharacterMasterId,
            PlayerInterruptionData playerInterruptionData, GalleryAchievement[] galleryAchievements,
            int initialItemIdCounter, DungeonReplayData dungeonReplayData)
        {
            Version = version;
            ResultType = resultType;
            DungeonId = dungeonId;
            DungeonTurnCount = dungeonTurnCount;
            FloorTurnCount = floorTurnCount;
            FloorNumber = floorNumber;
            ElapsedTime = elapsedTime;
            LapRecordsSeconds = lapRecordsSeconds;
            IsStartFromCheckpoint = isStartFromCheckpoint;
            ResultOutlineMessage = resultOutlineMessage;
            BoostAbility = boostAbility;
            PlayerCharacterMasterId = playerCharacterMasterId;
            PlayerInterruptionData = playerInterruptionData;
            GalleryAchievements = galleryAchievements;
            InitialItemIdCounter = initialItemIdCounter;
            DungeonReplayData = dungeonReplayData;
        }

        /// <summary>
        /// Joins the masters of the carried items.
        /// </summary>
        public void SetRepository(MasterRepository masters)
        {
            // Runs without interruption data skip the join. GalleryAchievements and
            // DungeonReplayData are never joined by this method.
            if (PlayerInterruptionData != null)
            {
                PlayerInterruptionData.SetRepository(masters);
            }
        }
    }
}
