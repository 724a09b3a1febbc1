/*
 * Records the player's actions for a replay and converts them to and from the stored form. Each
 * PlayerActRecord becomes one, two or three ints depending on its action type, with the type and
 * direction packed into the first int. Item sort flags go in a separate bool array, one per
 * record, or null when no record has the flag. A buffer pairs these records with the interruption
 * data it was created with, and ReplayBufferManager keeps several buffers and decides when new
 * ones start.
 */
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// As a struct, each record is copied on assignment, and SetItemSorted changes only the
    /// instance it is called on.
    /// </summary>
    public struct PlayerActRecord
    {
        public PlayerActType Type { get; private set; }
        public Dir Dir { get; private set; }
        public int Arg1	{ get; private set; }
        public int Arg2 { get; private set; }
        public bool ItemSorted { get; private set; }

        /// <summary>
        /// A single shared record of type Discard facing U.
        /// </summary>
        public static PlayerActRecord Discard { get { return _discard; } }

        private static PlayerActRecord _discard = new PlayerActRecord(PlayerActType.Discard, Dir.U);

        /// <summary>
        /// Records built this way have ItemSorted false; Arg1 and Arg2 are stored only if the
        /// type's length includes them.
        /// </summary>
        public PlayerActRecord(PlayerActType type, Dir dir, int arg1 = 0, int arg2 = 0) : this(type, dir, arg1, arg2, false) {}

        public PlayerActRecord(PlayerActType type, Dir dir, int arg1, int arg2, bool itemSorted) : this()
        {
            this.Type = type;
            this.Dir = dir;
            this.Arg1 = arg1;
            this.Arg2 = arg2;
            this.ItemSorted = itemSorted;
        }

        public void SetItemSorted(bool itemSorted)
        {
            this.ItemSorted = itemSorted;
        }
    }

    public class ReplayBuffer
    {
        private List<PlayerActRecord> _playerActRecords;

        public DungeonInterruptionData DungeonInterruptionData { get; private set; }

        public int Count { get { return _playerActRecords.Count; } }

        public ReplayBuffer(DungeonInterruptionData interruptionData) : this(interruptionData, Enumerable.Empty<PlayerActRecord>()) {}

        public ReplayBuffer(DungeonInterruptionData interruptionData, IEnumerable<PlayerActRecord> actRecords)
        {
            this.DungeonInterruptionData = interruptionData;
            // ToList gives the buffer its own list, so later additions do not touch the source
            // sequence.
            this._playerActRecords = actRecords.ToList();
        }

        public ReplayBuffer(DungeonReplayData data)
        {
            // This constructor requires non-null data; From is the variant that turns null into a
            // null buffer.
            Assert.IsNotNull(data);

            this.DungeonInterruptionData = data.InterruptionData;
            this._playerActRecords = ToPlayerActRecords(data.HistoryData.ActHistoryData, data.HistoryData.ItemSortedData).ToList();
        }

        public static ReplayBuffer From(DungeonReplayData data)
        {
            if (data == null) return null;
            return new ReplayBuffer(data);
        }

        public ReplayBuffer Copy()
        {
            // The copy shares the interruption data object but gets its own list of record copies,
            // so records added afterwards stay out of it.
            return new ReplayBuffer(this.DungeonInterruptionData, this._playerActRecords);
        }

        public void AddPlayerRecord(PlayerActRecord playerActRecord)
        {
            this._playerActRecords.Add(playerActRecord);
        }

        public DungeonReplayData ToDungeonReplayData()
        {
            return new DungeonReplayData(this.DungeonInterruptionData, GetPlayerHistoryData());
        }

        public DungeonReplayHistoryData GetPlayerHistoryData()
        {
            // The current DataVersion is written with every history.
            return new DungeonReplayHistoryData(BrateVo.DotRike.Game.DungeonInterruptionStorage.DataVersion,
                SerializeActData(_playerActRecords), SerializeItemSortedData());
        }

        private int[] SerializeActData(List<PlayerActRecord> playerActRecords)
        {
            List<int> actDataList = new List<int>();
            foreach (PlayerActRecord record in playerActRecords)
            {
                int temp = (int) record.Type;
                // Type sits in the low 8 bits and direction above it; e.g. a type value of 5 with
                // a direction value of 3 becomes 3 << 8 | 5 = 773.
                int typeAndDir = ((int) record.Dir) << 8 | temp;
                // Length 2 adds Arg1 after the packed int and length 3 adds Arg1 and Arg2, so the
                // array can be longer than the record count.
                int length = GetPlayerActTypeLength(record.Type);
                switch (length)
                {
                    case 1:
                        actDataList.Add(typeAndDir);
                        break;
                    case 2:
                        actDataList.Add(typeAndDir);
                        actDataList.Add(record.Arg1);
                        break;
                    case 3:
                        actDataList.Add(typeAndDir);
                        actDataList.Add(record.Arg1);
                        actDataList.Add(record.Arg2);
                        break;
                    default:
                        Assert.Fail("Invalid PlayerActType length: {0} type: {1}", length, record.Type);
                        break;
                }
            }

            return actDataList.ToArray();
        }

        private bool[] SerializeItemSortedData()
        {
            bool existsItemSorted = false;

            for (int i = 0; i < _playerActRecords.Count; ++i)
            {
                if (_playerActRecords[i].ItemSorted) {
                    existsItemSorted = true;
                    break;
                }
            }

            // Null means no record was sorted, which the reader treats as all false.
            if (!existsItemSorted) return null;

            bool[] itemSortedData = new bool[_playerActRecords.Count];

            for (int i = 0; i < _playerActRecords.Count; ++i)
            {
                itemSortedData[i] = _playerActRecords[i].ItemSorted;
            }

            return itemSortedData;
        }

        private PlayerActRecord ToPlayerActRecord(int index, int[] actHistoryData, bool itemSorted, out int length)
        {
            int value = actHistoryData[index];
            // Both fields are masked to 8 bits, mirroring SerializeActData.
            PlayerActType type = (PlayerActType)(value & 0xFF);
            Dir dir = (Dir)((value >> 8) & 0xFF);
            // length tells the caller how many ints this record used, so it can step to the next
            // record.
            length = GetPlayerActTypeLength(type);
            int arg1 = 0;
            int arg2 = 0;
            switch (length)
            {
                case 2:
                    arg1 = actHistoryData[index+1];
                    break;
                case 3:
                    arg1 = actHistoryData[index + 1];
                    arg2 = actHistoryData[index + 2];
                    break;
            }
            var record = new PlayerActRecord(type, dir, arg1, arg2, itemSorted);
            return record;
        }

        private PlayerActRecord[] ToPlayerActRecords(int[] playerActHistories, bool[] itemSortedData)
        {
            List<PlayerActRecord> buffer = new List<PlayerActRecord>();

            int index = 0;

            while (index < playerActHistories.Length) {
                // The sort flags are indexed by record number, not by int position, matching one
                // flag per record on write.
                var itemSorted = itemSortedData != null && itemSortedData[buffer.Count];
                int length = 0;
                var record = this.ToPlayerActRecord(index, playerActHistories, itemSorted, out length);
                buffer.Add(record);
                index += length;
            }

            return buffer.ToArray();
        }

        public ReplayRecords CreateReplayRecords()
        {
            return new ReplayRecords(_playerActRecords.ToArray());
        }

        public PlayerActType GetLastPlayerActType()
        {
            // Requires at least one record.
            Assert.IsTrue(_playerActRecords.Count > 0);
            return _playerActRecords[_playerActRecords.Count-1].Type;
        }

        private int GetPlayerActTypeLength(PlayerActType playerActType)
        {
            switch (playerActType)
            {
                case PlayerActType.None:
                case PlayerActType.Move:
                case PlayerActType.Attack:
                case PlayerActType.Swing:
                case PlayerActType.UseFootItem:
                case PlayerActType.ThrowFootItem:
                case PlayerActType.TakeFootItem:
                case PlayerActType.Sleep:
                case PlayerActType.FireTrapByFootCommand:
                case PlayerActType.Stepping:
                case PlayerActType.Stay:
                case PlayerActType.MoveButShadowbind:
                case PlayerActType.Continued:
                    return 1;
                case PlayerActType.UseOwnItem:
                case PlayerActType.PutOwnItem:
                case PlayerActType.ThrowOwnItem:
                case PlayerActType.IdentifyOwnItemByFootItem:
                case PlayerActType.EncounterMimic:
                case PlayerActType.SwapFootItem:
                case PlayerActType.IdentifyFootItemByOwnItem:
                case PlayerActType.ThrowFootItem2:
                    return 2;
                case PlayerActType.ShootArrow:
                case PlayerActType.IdentifyOwnItemByOwnItem:
                case PlayerActType.ThrowOwnItem2:
                    return 3;
                // Any unlisted type counts as three ints, so reader and writer still agree on its
                // length.
                default:
                    return 3;
            }

        }
    }
}
