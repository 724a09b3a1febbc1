namespace BrateVo.DotRike
{
    /// <summary>
    /// A replay: the state the run is replayed from and the player's acts after it.
    /// </summary>
    public class DungeonReplayData
    {
        public DungeonInterruptionData InterruptionData { get; private set; }

        public DungeonReplayHistoryData HistoryData { get; private set; }

        public DungeonReplayData(DungeonInterruptionData interruptionData, DungeonReplayHistoryData historyData)
        {
            InterruptionData = interruptionData;
            HistoryData = historyData;
        }
    }

    /// <summary>
    /// The player's acts, packed as ints, and whether the bag was sorted on each turn.
    /// </summary>
    public class DungeonReplayHistoryData
    {
        public int Version { get; private set; }

        public int[] ActHistoryData { get; private set; }

        public bool[] ItemSortedData { get; private set; }

        public DungeonReplayHistoryData(int version, int[] actHistoryData, bool[] itemSortedData)
        {
            Version = version;
            ActHistoryData = actHistoryData;
            ItemSortedData = itemSortedData;
        }
    }

    /// <summary>
    /// The replays kept with a suspended run: the last two snapshots and the one taken at a
    /// boss's death.
    /// </summary>
    public class DungeonReplayInterruptionData
    {
        public int Version { get; private set; }

        public int ReplayTurns { get; set; }

        public DungeonReplayData Primary { get; set; }

        public DungeonReplayData Secondary { get; set; }

        public DungeonReplayData BossDeath { get; set; }

        public DungeonReplayInterruptionData(int version, DungeonReplayData primary, DungeonReplayData secondary, DungeonReplayData bossDeath)
        {
            Version = version;
            Primary = primary;
            Secondary = secondary;
            BossDeath = bossDeath;
        }
    }
}
