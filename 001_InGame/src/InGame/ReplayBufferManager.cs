/*
 * Keeps the replay buffers for a dungeon run: every player action goes to the primary buffer and,
 * when present, the secondary one. Snapshot starts new buffers from interruption data. On a floor
 * move it replaces everything. On a floor event it fills primary, then secondary, then shifts
 * secondary into primary, so once two buffers exist primary starts at the older of the latest two
 * snapshots. A copy frozen at a boss death replaces primary for a successful result.
 */
using System;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;

namespace InGame
{
    public class ReplayBufferManager
    {
        /// <summary>
        /// Replay length is never set below 5 turns, in the constructor or on floor moves.
        /// </summary>
        private const int MinReplayTurns = 5;
        private int _replayTurns;
        private ReplayBuffer _primary;
        private ReplayBuffer _secondary;
        private ReplayBuffer _bossDeathReplayBuffer;

        public ReplayBufferManager() : this(MinReplayTurns, null, null, null) {}

        public ReplayBufferManager(int replayTurns, ReplayBuffer primary, ReplayBuffer secondary, ReplayBuffer bossDeathReplayBuffer)
        {
            this._replayTurns = Math.Max(replayTurns, MinReplayTurns);
            this._primary = primary;
            this._secondary = secondary;
            this._bossDeathReplayBuffer = bossDeathReplayBuffer;
        }

        public void AddPlayerActRecord(PlayerActRecord playerActRecord)
        {
            // A snapshot must have created primary before any action is recorded.
            Assert.IsNotNull(this._primary);
            this._primary.AddPlayerRecord(playerActRecord);
            if (this._secondary != null)
            {
                this._secondary.AddPlayerRecord(playerActRecord);
            }
        }

        public bool IsRequireSanpshot()
        {
            if (this._primary == null) return true;
            // Asks for a snapshot when primary is missing or holds exactly one or two replay
            // lengths; with 5 turns that is at 5 and 10 records.
            if (this._primary.Count == _replayTurns || this._primary.Count == _replayTurns*2)
            {
                return true;
            }
            return false;
        }

    
        /// <summary>
        /// Snapshot types other than the two handled here build a buffer and then drop it, changing
        /// nothing.
        /// </summary>
        public void Snapshot(DungeonInterruptionData dungeonInterruptionData, SnapshotType snapshotType, int? replayTurnsOnFloorMoved)
        {
            var replayBuffer = new ReplayBuffer(dungeonInterruptionData);
            switch (snapshotType)
            {
                case global::SnapshotType.FloorMoved:
                    if (replayTurnsOnFloorMoved.HasValue)
                    {
                        _replayTurns = Math.Max(replayTurnsOnFloorMoved.Value, MinReplayTurns);
                    }
                    this._primary = replayBuffer;
                    // Any secondary buffer is dropped on a floor move, so the new floor starts
                    // with a single buffer.
                    this._secondary = null;
                    break;
                case global::SnapshotType.FloorEventOccured:
                    if (this._primary == null)
                    {
                        this._primary = replayBuffer;
                        break;
                    }
                    if (this._secondary == null)
                    {
                        this._secondary = replayBuffer;
                        break;
                    }
                    // With both buffers in use, the older primary is discarded and the new buffer
                    // becomes secondary.
                    this._primary = this._secondary;
                    this._secondary = replayBuffer;
                    break;
            }
        }

        public ReplayRecords CreateReplayRecords()
        {
            return _primary.CreateReplayRecords();
        }

        public DungeonInterruptionData CreateDungeonInterruptionData()
        {
            return _primary.DungeonInterruptionData;
        }

        public DungeonReplayData CreateReplayData(DungeonResultType dungeonResultType)
        {
            // The boss-death copy is used only for a Success result; otherwise primary's data is
            // returned.
            return (dungeonResultType == DungeonResultType.Success && this._bossDeathReplayBuffer != null)
                ? this._bossDeathReplayBuffer.ToDungeonReplayData()
                : this._primary.ToDungeonReplayData();
        }

        public void SaveForInterruption(DungeonReplayInterruptionStorage storage)
        {
            Assert.IsNotNull(this._primary);
            // Replay length and all three buffers are saved, with null for a missing secondary or
            // boss-death buffer.
            DungeonReplayInterruptionData data = new DungeonReplayInterruptionData(0, null, null, null)
            {
                ReplayTurns = this._replayTurns,
                Primary = _primary.ToDungeonReplayData(),
                Secondary = this._secondary == null ? null : _secondary.ToDungeonReplayData(),
                BossDeath = this._bossDeathReplayBuffer == null ? null : _bossDeathReplayBuffer.ToDungeonReplayData(),
            };
            storage.Save(data);
        }

        public PlayerActType GetLastPlayerActType()
        {
            Assert.IsNotNull(this._primary);
            return this._primary.GetLastPlayerActType();
        }
        
        public void KeepReplayDataAsBossDeath()
        {
            // The boss-death buffer may be set only once; copying primary keeps actions recorded
            // afterwards out of it.
            Assert.IsNull(_bossDeathReplayBuffer);
            _bossDeathReplayBuffer = _primary.Copy();
        }
    }
}
