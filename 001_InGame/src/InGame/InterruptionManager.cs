/*
 * Persists mid-dungeon suspension state in two storages: the dungeon state and the replay
 * recording. Save writes both, but only while the replay manager is recording, and Delete clears
 * both. CreateReplayManager rebuilds a replay from the three stored buffers and the stored turn
 * count. Every validation path ends in Validate(data), which rejects records missing required
 * fields and otherwise compares the version. Deserialize runs the same check on data parsed from a
 * JSON string.
 */
using System;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;

namespace InGame
{
    public class InterruptionManager
    {
        /// <summary>
        /// Compared with the stored Version in Validate(data); any mismatch is reported as
        /// VersionDifference.
        /// </summary>
        const int DataVersion = 18;

        DungeonInterruptionStorage _interruptionStorage;
        DungeonReplayInterruptionStorage _replayInterruptionStorage;

        public InterruptionManager(
            DungeonInterruptionStorage interruptionStorage,
            DungeonReplayInterruptionStorage replayInterruptionStorage
            )
        {
            _interruptionStorage = interruptionStorage;
            _replayInterruptionStorage = replayInterruptionStorage;
        }

        public ReplayManager CreateReplayManager()
        {
            var data = _replayInterruptionStorage.Read();
            var primary = ReplayBuffer.From(data.Primary);
            var secondary = ReplayBuffer.From(data.Secondary);
            var bossDeath = ReplayBuffer.From(data.BossDeath);
            // Unlike the result manager's replay, this restores the primary, secondary and
            // boss-death buffers along with the stored turn count.
            return new ReplayManager(data.ReplayTurns, primary, secondary, bossDeath, true, false);
        }

        public void Save(DungeonInterruptionData interruptionData, ReplayManager replayManager)
        {
            // When the replay is not recording, neither storage is written, so any previously
            // saved state stays as it was.
            if (replayManager.IsRecording)
            {
                _interruptionStorage.Save(interruptionData);
                replayManager.SaveForInterruption(_replayInterruptionStorage);
            }
        }

        /// <summary>
        /// Writes only the dungeon state, bypassing the recording check and leaving replay storage
        /// untouched.
        /// </summary>
        public void Debug_Save(DungeonInterruptionData dungeonData)
        {
            _interruptionStorage.Save(dungeonData);
        }

        public DungeonInterruptionData Read()
        {
            return _interruptionStorage.Read();
        }

        public bool Exists()
        {
            return _interruptionStorage.Exists();
        }

        public void Delete()
        {
            _interruptionStorage.Delete();
            _replayInterruptionStorage.Delete();
        }

        public ValidateResultType Validate()
        {
            // The try block lives in Validate(data), so an exception thrown by Read here reaches
            // the caller instead of becoming Error.
            var dungeonInterruptionData = Read();  // 一応ここで Deserialize を通している
            return Validate(dungeonInterruptionData);
        }

        public ValidateResultType Deserialize(string json, out DungeonInterruptionData data)
        {
            // The out value is assigned before validation, so the caller receives the parsed
            // object even when the result is VersionDifference or Error.
            data = _interruptionStorage.Deserialize(json);  // ここで Deserialize を通す
            return Validate(data);
        }

        public DebugDungeonInterruptionData Debug_Deserialize(string json)
        {
            return _interruptionStorage.Debug_Deserialize(json);  // ここで Deserialize を通す
        }

        public ValidateResultType Validate(DungeonInterruptionData data)
        {
            try
            {
                // A record missing player or random state is Error whatever its version; a null
                // record throws on access and is caught as Error.
                if (data.PlayerInterruptionData == null || data.GameLogicRandomState == null)
                {
                    return ValidateResultType.Error;
                }
                return data.Version == DataVersion ?
                    ValidateResultType.Success : ValidateResultType.VersionDifference;
            }
            catch (Exception)
            {
                return ValidateResultType.Error;
            }
        }
    }
}
