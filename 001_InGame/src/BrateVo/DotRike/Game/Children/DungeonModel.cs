using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// The dungeons as the player knows them: which are open, what was achieved, the rankings,
    /// the rewards, and the files of a suspended or unsettled run and of replays.
    /// </summary>
    public class DungeonModel
    {
        const string FolderName = "Dungeon";
        const string ReplayFolderName = "Replays";

        readonly GameModel _game;
        readonly Subject<DungeonMaster> _unlockedChanged = new Subject<DungeonMaster>();

        public DungeonInterruptionStorage DungeonInterruptionStorage { get; private set; }

        public DungeonReplayInterruptionStorage DungeonReplayInterruptionStorage { get; private set; }

        public DungeonResultStorage DungeonResultStorage { get; private set; }

        public DungeonReplayStorage DungeonReplayStorage { get; private set; }

        public RankingStorage RankingStorage { get; private set; }

        internal DungeonModel(GameModel game)
        {
            _game = game;
            var folder = game.Storage.OpenFolder(FolderName);
            DungeonInterruptionStorage = new DungeonInterruptionStorage(folder, game.Serializer);
            DungeonReplayInterruptionStorage = new DungeonReplayInterruptionStorage(folder, game.Serializer);
            DungeonResultStorage = new DungeonResultStorage(folder, game.Serializer);
            DungeonReplayStorage = new DungeonReplayStorage(folder.OpenFolder(ReplayFolderName), game.Serializer);
            RankingStorage = new RankingStorage(game);
        }

        SyncResult Data => _game.Data;

        MasterRepository Masters => _game.Masters;

        /// <summary>
        /// Every dungeon, with whether it is open, new, and what was achieved in it.
        /// </summary>
        public IEnumerable<DungeonMaster> DungeonItems => Masters.Dungeons;

        public IObservable<DungeonMaster> UnlockedChanged => _unlockedChanged;

        public bool IsTutorialCleared => Data.IsTutorialCleared;

        public bool IsOpeningRead => Data.IsOpeningRead;

        public bool IsDungeonSalvation => _game.ProductModel.IsPurchased(Masters.DungeonSettingMaster.SalvageProductMaster);

        public bool IsAchievedTimeAttack => Data.OpenedTimeAttackRewardIds.Any();

        public int TutorialCharacterMasterId => Masters.DungeonSettingMaster.TutorialCharacterMasterId;

        public int TotalDungeonPlayTimeSeconds => Data.TotalDungeonPlayTimeSeconds;

        public int? FindTutorialDungeonMasterId()
        {
            var tutorial = Masters.Dungeons.FirstOrDefault(x => x.IsTutorial);
            return tutorial == null ? (int?)null : tutorial.Id;
        }

        /// <summary>
        /// Records a finished run: plays, clears, achievements, the floors reached, the ranking
        /// and history. False when the run is not kept in the ranking (a tutorial).
        /// </summary>
        public bool AddAdventureResult(DungeonResultType resultType, AdventureResult adventureResult)
        {
            var master = Masters.GetDungeon(adventureResult.DungeonMasterId);
            adventureResult.SetRepository(Masters);
            var record = GetRecord(adventureResult.DungeonMasterId);
            record.PlayCount++;
            record.IsSeen = true;
            if (master != null && master.IsTutorial)
            {
                Data.IsTutorialCleared = true;
            }
            if (resultType == DungeonResultType.Win)
            {
                record.ClearCount++;
                record.Achievement[DungeonAchievementType.Clear] = true;
                if (adventureResult.Sealed.HasValue && adventureResult.Sealed.Value != SealType.None)
                {
                    record.Achievement[DungeonAchievementType.SpecialClear] = true;
                    if (adventureResult.IsStartFromCheckpoint)
                    {
                        record.Achievement[DungeonAchievementType.SpecialClearFromCheckpoint] = true;
                    }
                    record.Sealed = (record.Sealed ?? SealType.None) | adventureResult.Sealed.Value;
                }
                if (master != null && master.TimeAttackInfo != null && adventureResult.ElapsedSeconds <= master.TimeAttackInfo.TargetSeconds)
                {
                    record.Achievement[DungeonAchievementType.TargetTimeClear] = true;
                }
                if (master != null)
                {
                    record.CompletedFloorNumber = Math.Max(record.CompletedFloorNumber, master.FloorCount);
                }
            }
            var isRanked = master == null || !master.IsTutorial;
            if (isRanked)
            {
                RankingStorage.Add(record, adventureResult);
            }
            _game.Save();
            Refresh();
            _game.CharacterModel.Refresh();
            return isRanked;
        }

        public Dictionary<DungeonAchievementType, bool> GetAchievement(int dungeonMasterId)
        {
            return Goals(Masters.GetDungeon(dungeonMasterId), FindRecord(dungeonMasterId));
        }

        /// <summary>
        /// Every goal of the dungeon with whether it was reached, in the order of the goal types:
        /// the clear and the sealed clears (also from a checkpoint) in every dungeon, the target
        /// time only in a dungeon that has one.
        /// </summary>
        static Dictionary<DungeonAchievementType, bool> Goals(DungeonMaster dungeon, DungeonRecord record)
        {
            var goals = new Dictionary<DungeonAchievementType, bool>();
            foreach (DungeonAchievementType type in Enum.GetValues(typeof(DungeonAchievementType)))
            {
                if (type != DungeonAchievementType.TargetTimeClear || dungeon.TimeAttackInfo != null)
                {
                    goals[type] = record != null && record.Achievement.TryGetValue(type, out var reached) && reached;
                }
            }
            return goals;
        }

        public int GetAchievedCount(int dungeonMasterId)
        {
            var record = FindRecord(dungeonMasterId);
            return record == null ? 0 : record.ClearCount;
        }

        public int GetTotalPlayCount(int dungeonMasterId)
        {
            var record = FindRecord(dungeonMasterId);
            return record == null ? 0 : record.PlayCount;
        }

        public int GetCompletedFloorNumber(int dungeonMasterId)
        {
            var record = FindRecord(dungeonMasterId);
            return record == null ? 0 : record.CompletedFloorNumber;
        }

        /// <summary>
        /// The seals kept over the clears of the dungeon, or null before a sealed clear.
        /// </summary>
        public SealType? GetSealed(DungeonMaster dungeonMaster)
        {
            var record = FindRecord(dungeonMaster.Id);
            return record == null ? null : record.Sealed;
        }

        public bool TryStartFromCheckpoint(int dungeonMasterId, out Checkpoint checkpoint)
        {
            var record = FindRecord(dungeonMasterId);
            checkpoint = record == null ? null : record.Checkpoint;
            return checkpoint != null;
        }

        /// <summary>
        /// Reaching the dungeon's checkpoint floor lets later runs start there, at the level the player had.
        /// </summary>
        public void ReachFloor(int dungeonMasterId, int floorNumber, int playerLevel)
        {
            if (Masters.GetDungeon(dungeonMasterId).CheckpointFloorNumber == floorNumber)
            {
                GetRecord(dungeonMasterId).Checkpoint = new Checkpoint { FloorNumber = floorNumber, StartPlayerLevel = playerLevel };
                _game.Save();
            }
        }

        /// <summary>
        /// The gift for reaching a floor of a dungeon with a character, not yet opened; null when
        /// there is none.
        /// </summary>
        public GiftMaster GetDungeonReward(int characterMasterId, int dungeonMasterId, int floorNumber)
        {
            var reward = Masters.DungeonRewards.FirstOrDefault(x =>
                x.DungeonMasterId == dungeonMasterId
                && x.FloorNumber <= floorNumber
                && (x.CharacterMasterId == null || x.CharacterMasterId == characterMasterId)
                && !Data.OpenedDungeonRewardIds.Contains(x.GiftMasterId));
            return reward == null ? null : reward.GiftMaster;
        }

        public void OpenDungeonReward(int giftMasterId)
        {
            _game.ItemModel.OpenGift(Data.OpenedDungeonRewardIds, giftMasterId);
        }

        public void OpenTimeAttackReward(int giftMasterId)
        {
            _game.ItemModel.OpenGift(Data.OpenedTimeAttackRewardIds, giftMasterId);
        }

        /// <summary>
        /// Puts the items carried in a suspended run of an older version into the storehouse,
        /// then forgets the run.
        /// </summary>
        public void RescueItemsFromDungeonInterruptionData()
        {
            try
            {
                var data = DungeonInterruptionStorage.Read();
                var items = data.PlayerInterruptionData == null ? new ItemInterruptionData[0] : data.PlayerInterruptionData.Items ?? new ItemInterruptionData[0];
                foreach (var item in items)
                {
                    var master = Masters.GetItem(item.Item.MasterId);
                    if (master != null)
                    {
                        Data.StorehouseItems.Add(_game.ItemModel.NewItem(master, item.Item.Value));
                    }
                }
                _game.Save();
                _game.ItemModel.Refresh();
            }
            catch (Exception)
            {
                // An unreadable run has nothing to rescue.
            }
            DungeonInterruptionStorage.Delete();
            DungeonReplayInterruptionStorage.Delete();
        }

        public void ClearScoreRankings()
        {
            foreach (var record in Data.Dungeons)
            {
                record.Ranking.Clear();
            }
            _game.Save();
        }

        public void DebugEndingUnread()
        {
            Data.IsEndingRead = false;
            _game.Save();
        }

        /// <summary>
        /// The opening has been seen: later starts go to the tutorial until it is cleared.
        /// </summary>
        public void ReadOpening()
        {
            Data.IsOpeningRead = true;
            _game.Save();
        }

        public void DebugOpeningRedisplay()
        {
            Data.IsOpeningRead = false;
            _game.Save();
        }

        public void DebugResetAchievedTimeAttack()
        {
            Data.OpenedTimeAttackRewardIds.Clear();
            _game.Save();
        }

        public void DebugUnlockAllDungeon()
        {
            foreach (var dungeon in Masters.Dungeons)
            {
                GetRecord(dungeon.Id).IsUnlocked = true;
            }
            _game.Save();
            Refresh();
        }

        public void DebugUnopenedDungeonRewards()
        {
            Data.OpenedDungeonRewardIds.Clear();
            _game.Save();
        }

        internal void DeleteAllStorage()
        {
            DungeonInterruptionStorage.Delete();
            DungeonReplayInterruptionStorage.Delete();
            DungeonResultStorage.Delete();
        }

        DungeonRecord FindRecord(int dungeonMasterId)
        {
            return Data.Dungeons.FirstOrDefault(x => x.DungeonMasterId == dungeonMasterId);
        }

        DungeonRecord GetRecord(int dungeonMasterId)
        {
            var record = FindRecord(dungeonMasterId);
            if (record == null)
            {
                record = new DungeonRecord { DungeonMasterId = dungeonMasterId };
                Data.Dungeons.Add(record);
            }
            return record;
        }

        bool IsOpen(DungeonMaster dungeon, DungeonRecord record)
        {
            if (record != null && record.IsUnlocked)
            {
                return true;
            }
            return dungeon.UnlockDungeonMasterId == null || GetAchievedCount(dungeon.UnlockDungeonMasterId.Value) > 0;
        }

        internal void Refresh()
        {
            foreach (var dungeon in Masters.Dungeons)
            {
                var record = FindRecord(dungeon.Id);
                var wasUnlocked = dungeon.IsUnlocked;
                dungeon.IsUnlocked = IsOpen(dungeon, record);
                dungeon.IsNew = dungeon.IsUnlocked && (record == null || !record.IsSeen) && !dungeon.IsTutorial;
                dungeon.Achievement = Goals(dungeon, record);
                if (wasUnlocked != dungeon.IsUnlocked)
                {
                    _unlockedChanged.OnNext(dungeon);
                }
            }
            RankingStorage.Refresh();
        }
    }

    /// <summary>
    /// Where a run may start again from: a floor, and the level the player starts it at.
    /// </summary>
    public class Checkpoint
    {
        public int FloorNumber { get; set; }

        public int StartPlayerLevel { get; set; }
    }

    /// <summary>
    /// The best runs of each dungeon (by score), the latest runs, and the runs the player keeps.
    /// </summary>
    public class RankingStorage
    {
        public const int RankingCount = 10;
        public const int HistoryCount = 20;
        public const int ProtectedLimit = 10;

        readonly GameModel _game;

        /// <summary>
        /// The ranked runs by dungeon id, best first.
        /// </summary>
        public Dictionary<int, AdventureResult[]> Ranking { get; private set; }

        internal RankingStorage(GameModel game)
        {
            _game = game;
            Ranking = new Dictionary<int, AdventureResult[]>();
        }

        public IEnumerable<AdventureResult> GetRanking(int dungeonMasterId)
        {
            AdventureResult[] ranking;
            return Ranking.TryGetValue(dungeonMasterId, out ranking) ? ranking : new AdventureResult[0];
        }

        /// <summary>
        /// The latest runs, newest first.
        /// </summary>
        public IEnumerable<AdventureResult> GetHistory()
        {
            return _game.Data.History.OrderByDescending(x => x.Date).ToArray();
        }

        public IEnumerable<AdventureResult> GetProtectedItems()
        {
            return All().Where(x => x.IsProtected).GroupBy(x => x.Date).Select(x => x.First()).OrderByDescending(x => x.Date).ToArray();
        }

        /// <summary>
        /// Keeps or releases a run; false when keeping would pass the limit. A run not stored yet (the end of a
        /// run shows it before it is stored) is kept as its caller marks it, when it is stored.
        /// </summary>
        public bool TrySetProtect(DateTimeOffset date, bool isProtected)
        {
            var results = All().Where(x => x.Date == date).ToArray();
            if (isProtected && !results.Any(x => x.IsProtected) && GetProtectedItems().Count() >= ProtectedLimit)
            {
                return false;
            }
            foreach (var result in results)
            {
                result.IsProtected = isProtected;
            }
            _game.Save();
            return true;
        }

        internal void Add(DungeonRecord record, AdventureResult result)
        {
            record.Ranking.Add(result);
            record.Ranking = record.Ranking
                .OrderByDescending(x => x.Score).ThenBy(x => x.ElapsedSeconds).ThenBy(x => x.Date)
                .Where((x, i) => i < RankingCount || x.IsProtected)
                .ToList();
            _game.Data.History.Add(result);
            _game.Data.History = _game.Data.History
                .OrderByDescending(x => x.Date)
                .Where((x, i) => i < HistoryCount || x.IsProtected)
                .ToList();
        }

        IEnumerable<AdventureResult> All()
        {
            return _game.Data.Dungeons.SelectMany(x => x.Ranking).Concat(_game.Data.History);
        }

        internal void Refresh()
        {
            Ranking.Clear();
            foreach (var record in _game.Data.Dungeons.Where(x => x.Ranking.Any()))
            {
                var ranking = record.Ranking.OrderByDescending(x => x.Score).ThenBy(x => x.ElapsedSeconds).ThenBy(x => x.Date).ToArray();
                for (var i = 0; i < ranking.Length; i++)
                {
                    ranking[i].SetRepository(_game.Masters);
                    ranking[i].Rank = i + 1;
                }
                Ranking[record.DungeonMasterId] = ranking;
            }
            foreach (var result in _game.Data.History)
            {
                result.SetRepository(_game.Masters);
            }
        }
    }
}
