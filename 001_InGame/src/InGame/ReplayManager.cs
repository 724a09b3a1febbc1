/*
 * Wraps a replay buffer manager in one of two modes: recording a run or replaying a saved one. The
 * parameterless constructor starts recording with an empty buffer manager. The parameterized one
 * builds the buffer manager from saved buffers and replays them, unless it is restoring from an
 * interruption, in which case it keeps recording. Snapshot checks, interruption saves and
 * boss-death keeps act only while recording; the other calls pass straight through. ItemSorted is
 * a per-turn flag: OnItemSorted sets it, OnTurnEnded clears it, and Restore reloads it from saved
 * state.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.Game;

namespace InGame {
  public class ReplayManager {
    ReplayBufferManager _replayBufferManager;
    ReplayMode _mode;
    ReplayRecords _replayRecords;

    /// <summary>
    /// Created lazily from the buffer manager on first read and cached, so every later read returns
    /// the same instance and its read position.
    /// </summary>
    public ReplayRecords ReplayRecords => _replayRecords ?? (_replayRecords = _replayBufferManager.CreateReplayRecords());
    public bool ItemSorted { get; private set; }
    public bool IsReplaying => _mode == ReplayMode.Replaying;
    public bool IsRecording => _mode == ReplayMode.Recording;
    public bool ShouldEveryplayStartRecording { get; private set; }

    enum ReplayMode {
      Recording,
      Replaying
    }

    public ReplayManager() {
      _mode = ReplayMode.Recording;
      _replayBufferManager = new ReplayBufferManager();
    }

    public ReplayManager(
        int replayTurns,
        ReplayBuffer primary,
        ReplayBuffer secondary,
        ReplayBuffer bossDeathReplayBuffer,
        bool isRestoreFromInterruption,
        bool shouldEveryplayStartRecording) {
      // Restoring from an interruption resumes recording rather than playing the saved buffers
      // back.
      _mode = isRestoreFromInterruption ? ReplayMode.Recording : ReplayMode.Replaying;
      _replayBufferManager = new ReplayBufferManager(replayTurns, primary, secondary, bossDeathReplayBuffer);
      ShouldEveryplayStartRecording = shouldEveryplayStartRecording;
      _appInternalVersion = 2;
    }

    int? _appInternalVersion;

    /// <summary>
    /// Only the parameterized constructor sets the version, to 2, so this is true after the
    /// parameterless constructor (null counts as 0) and false after the other.
    /// </summary>
    public bool IsIgnoreDrawEnemyCapture => (_appInternalVersion ?? 0) == 0;

    public void Snapshot(DungeonInterruptionData dungeonInterruptionData, SnapshotType snapshotType, int? replayTurnsOnFloorMoved) {
      _replayBufferManager.Snapshot(dungeonInterruptionData, snapshotType, replayTurnsOnFloorMoved);
    }

    public DungeonInterruptionData CreateDungeonInterruptionData() {
      return _replayBufferManager.CreateDungeonInterruptionData();
    }

    public void AddPlayerActRecord(PlayerActRecord playerActRecord) {
      _replayBufferManager.AddPlayerActRecord(playerActRecord);
    }

    public bool IsRequireSnapshot() {
      // While replaying this is always false; the buffer manager is asked only while recording.
      return IsRecording && _replayBufferManager.IsRequireSanpshot();
    }

    public void SaveForInterruption(DungeonReplayInterruptionStorage storage) {
      if (IsRecording) {
        _replayBufferManager.SaveForInterruption(storage);
      }
    }

    public void KeepReplayDataAsBossDeath() {
      if (IsRecording) {
        _replayBufferManager.KeepReplayDataAsBossDeath();
      }
    }

    public DungeonReplayData CreateReplayData(DungeonResultType dungeonResultType) {
      return _replayBufferManager.CreateReplayData(dungeonResultType);
    }

    public PlayerActType GetLastPlayerActType() {
      return _replayBufferManager.GetLastPlayerActType();
    }

    public void OnTurnEnded() {
      ItemSorted = false;
    }

    public void OnItemSorted() {
      ItemSorted = true;
    }

    public void Restore(bool itemSorted) {
      ItemSorted = itemSorted;
    }
  }
}
