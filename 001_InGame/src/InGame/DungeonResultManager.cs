/*
 * Keeps the end-of-dungeon result record in memory and mirrors it to a storage object. Save builds
 * a new record stamped with DataVersion, attaches the master repository and writes it. Resume
 * reads the record back and reattaches the repository, and Delete clears both the memory copy and
 * the storage. ResultData stays null until Save or Resume is called, so OverwriteResultType and
 * CreateReplayManager depend on one of those calls coming first. Validate reads storage on its
 * own, without touching ResultData, and compares the stored version.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.Game;

namespace InGame
{
    public class DungeonResultManager
    {
        /// <summary>
        /// Stamped into every record Save writes and compared by Validate, so a stored record
        /// carrying any other number yields VersionDifference rather than Success.
        /// </summary>
        const int DataVersion = 18;

        private DungeonResultStorage ResultStorage { get; set; }
        public DungeonResultData ResultData { get; private set; }
        /// <summary>
        /// Also true after Delete, since Delete sets ResultData back to null.
        /// </summary>
        public bool IsInterrupted => ResultData == null;

        private MasterRepository _masterRepository;

        public DungeonResultManager(DungeonResultStorage dungeonResultStorage, MasterRepository masterRepository)
        {
            ResultStorage = dungeonResultStorage;
            _masterRepository = masterRepository;
            ResultData = null;
        }

        public void Save(
            DungeonResultType resultType,
            int dungeonId,
            int dungeonTurnCount,
            int floorTurnCount,
            int floorNumber,
            int elapsedTime,
            int[] lapRecordsSeconds,
            bool isStartFromCheckpoint,
            string resultOutlineMessage,
            int playerCharacterMasterId,
            PlayerInterruptionData playerInterruptionData,
            DungeonReplayData replayData,
            GalleryAchievement[] galleryAchievements,
            int initialItemIdCounter
            )
        {
            // Each call replaces the previous record entirely; the repository is attached before
            // the record is handed to storage.
            ResultData = new DungeonResultData(
                DataVersion,
                resultType,
                dungeonId,
                dungeonTurnCount,
                floorTurnCount,
                floorNumber,
                elapsedTime,
                lapRecordsSeconds,
                isStartFromCheckpoint,
                resultOutlineMessage,
                null,
                playerCharacterMasterId,
                playerInterruptionData,
                galleryAchievements,
                initialItemIdCounter,
                replayData
            );
            ResultData.SetRepository(_masterRepository);
            ResultStorage.Save(ResultData);
        }

        /// <summary>
        /// 復元モーダルのキャンセル時かつダンジョンクリアの場合に、ダンジョンクリアで取得できる達成率が逆に下がってしまうので、
        /// ダンジョンクリアに結果を書き換えるようにするためのもの
        /// </summary>
        public void OverwriteResultType(DungeonResultType resultType)
        {
            // With no record loaded this does nothing, and storage is left untouched.
            if (ResultData != null)
            {
                ResultData.ResultType = resultType;
                ResultStorage.Save(ResultData);
            }
        }

        public ReplayManager CreateReplayManager(int replayTurns)
        {
            // ResultData must have been set by Save or Resume, otherwise dereferencing it throws.
            // Only the primary buffer is restored here; the secondary and boss-death buffers are
            // passed as null.
            var primary = ReplayBuffer.From(ResultData.DungeonReplayData);
            var replayManager = new ReplayManager(replayTurns, primary, null, null, false, false);
            return replayManager;
        }

        public void Resume()
        {
            // If Read throws, the assignment never happens and ResultData keeps its earlier value.
            ResultData = ResultStorage.Read();
            ResultData.SetRepository(_masterRepository);
        }

        public bool Exists()
        {
            return ResultStorage.Exists();
        }

        public void Delete()
        {
            // Memory is cleared before storage, so IsInterrupted turns true even if the storage
            // delete throws.
            ResultData = null;
            ResultStorage.Delete();
        }

        public ValidateResultType Validate()
        {
            try
            {
                var ignored = ResultStorage.Read();  // 一応ここで Deserialize を通している
                // Any read or deserialize exception is caught below and reported as Error instead
                // of propagating.
                return ignored.Version == DataVersion ?
                    ValidateResultType.Success : ValidateResultType.VersionDifference;
            }
            catch (System.Exception)
            {
                return ValidateResultType.Error;
            }
        }
    }
}
