/*
 * Runs one dungeon run inside MainSystem as a chain of Unity coroutines. A new run, a restored
 * run, or the one-floor expedition and opening scenes each set up the dungeon, the player, the
 * play timer and the recorders, draw the first floor and fade in. RunFloorsIterator then
 * alternates TurnLoopIterator with floor moves until the shared _runEnd field names a way out. Any
 * act, death or stairs check deep inside a turn can set _runEnd, and the loops above it stop. Each
 * of these paths ends with DisposeRun, which tears down the floor, the transition and the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;
using WelneLio.Randoms;

namespace InGame
{
    /// <summary>
    /// The run: starting or restoring it, the floors, the turns and the end.
    /// </summary>
    public partial class MainSystem
    {
        /// <summary>Score each floor reached beyond the first adds.</summary>
        const int FloorReachingBonusScore = 100;

        // ---- starting and restoring ----

        IEnumerator StartNewIterator()
        {
            var dungeonMaster = Masters.GetDungeon(_model.SelectedDungeonMasterId);
            var characterMaster = Masters.GetCharacter(_model.SelectedCharacterMasterId);
            // CreateSeeds supplies both the floor layout seed and the random state, so the dungeon
            // is built from a fresh pair on every start.
            var (floorSeed, randomState) = CreateSeeds();
            // A selected floor of 0 or below starts the run on floor 1.
            var floorNumber = Math.Max(1, _model.SelectedFloorNumber);

            // The final argument is true only when the run starts below floor 1: a selected floor
            // of 3 passes true, while 0 or 1 pass false.
            _dungeon = new Dungeon(dungeonMaster, characterMaster, Masters.Items, Masters.Aliass.First(), CalcInitialItemIdCounter(),
                floorSeed, randomState, DungeonSettingMaster.ActionLimitInfos, DungeonSettingMaster.GuardianEvents, floorNumber > 1);
            _dungeon.SetFloorNumber(floorNumber);

            // Boosting only asks for an ability. The lookup may still return null, and the player
            // is then created without one.
            var boostAbility = _model.IsBoosting ? MasterGetter.GetBoostAbilityOrNull(dungeonMaster.Id) : null;
            // The saved player level is clamped to at least 1.
            Player = PlayerFactory.Create(characterMaster, Loc.Zero, MasterGetter, Math.Max(1, _model.PlayerLevel), false, boostAbility);
            // Sorting the bag is reported to the replay manager. RestoreIterator subscribes in the
            // same way, so restored runs report it too.
            Player.ObserveItemSorted.Subscribe(_ => _replayManager.OnItemSorted());
            // A dungeon that takes no items (a carry limit of 0) starts with none; the bag stays at home.
            Player.InitItems(_model.BaggageItems.Where(e => dungeonMaster.CanBringItem)
                .Select(e => DungeonItemFactory.CreateFromItem(e, e.ItemMaster, ItemIdentificationType.All))
                .ToArray());
            // Equipped ids are matched against the items just given to the player. An id with no
            // matching item is skipped, which is always the case when the dungeon takes no items.
            foreach (var id in _model.EquippedItemIds)
            {
                var item = Player.Items.FirstOrDefault(e => e.Id == id);
                if (item != null)
                {
                    // Equip only acts on weapons, shields, accessories and arrows; any other
                    // category is ignored.
                    Equip(item);
                }
            }
            if (_model.EquippedHeadgear != null)
            {
                Player.EquipHeadgear(_model.EquippedHeadgear);
            }
            Player.SetupReinforcementByAbility();

            _playTimer = new PlayTimer();
            _achievementRecorder = new DungeonAchievementRecorder(Masters, _model.GalleryModel);
            // A new run's crystal drop countdown starts at 0, while a restored run continues from
            // its saved counter.
            _enemyCrystalDropCountdownManager = new EnemyCrystalDropCountdownManager(Array.Empty<int>(), 0);

            // Views must exist before BuildFloor, because BuildFloor ends by drawing the floor
            // with ShowFloor.
            InitViews();
            BuildFloor();
            yield return FadeInIterator();
            // The timer starts only after the fade-in, so the fade is not counted as play time.
            _playTimer.Start();
            // This saves only while the replay manager is recording; SaveSnapshot returns early
            // otherwise.
            SaveSnapshot(SnapshotType.FloorMoved);

            if (_dungeon.EnteredHelpMasterId.HasValue)
            {
                yield return PlayHelpIf(_dungeon.EnteredHelpMasterId.Value, _dungeon.CharacterMaster.Id);
            }
            yield return EncounterBossIf();
            yield return RunFloorsIterator();
        }

        /// <summary>
        /// Rebuilds the run from interruption data: the dungeon, the player with the baggage, the floor with its
        /// enemies, items, traps and tips.
        /// </summary>
        IEnumerator RestoreIterator(DungeonInterruptionData data)
        {
            // The dungeon, including its floor number and turn counts, comes from the saved data
            // rather than the model's selections.
            _dungeon = Dungeon.FromInterruptionData(data, Masters);
            var playerData = data.PlayerInterruptionData;
            var characterMaster = _dungeon.CharacterMaster;
            var boostAbility = playerData.IsBoosting ? MasterGetter.GetBoostAbilityOrNull(_dungeon.Id) : null;
            Player = PlayerFactory.Create(playerData, characterMaster, MasterGetter, boostAbility);
            Player.ObserveItemSorted.Subscribe(_ => _replayManager.OnItemSorted());
            Player.InitItems(DungeonItemFactory.CreateFromInterruptionData(playerData, Masters.Items.ToArray()));
            // A missing equipment list is treated as empty.
            foreach (var id in playerData.EquipmentItemIds ?? Array.Empty<int>())
            {
                var item = Player.Items.FirstOrDefault(e => e.Id == id);
                if (item != null)
                {
                    Equip(item);
                }
            }
            if (playerData.EquippedHeadgearMasterId.HasValue)
            {
                Player.EquipHeadgear(Masters.GetItem(playerData.EquippedHeadgearMasterId.Value));
            }
            // Status is restored after the items and equipment are in place. DoubleSpeedStep is
            // passed only for the player; enemies get null in RestoreFloor.
            Player.RestoreStatus(playerData.StatusData, playerData.DoubleSpeedStep);
            // The replay manager resumes with the turn on which the bag was last sorted.
            _replayManager.Restore(playerData.ItemSortedOnTurn);

            // The timer resumes from the saved elapsed time, so lap and result seconds keep
            // counting from where the run stopped.
            _playTimer = new PlayTimer(data.ElapsedTime);
            _achievementRecorder = DungeonAchievementRecorder.FromInterruptionData(Masters, _model.GalleryModel,
                data.EnemyAchievements ?? Array.Empty<int>(), data.ItemAchievements ?? Array.Empty<int>());
            _enemyCrystalDropCountdownManager = new EnemyCrystalDropCountdownManager(Array.Empty<int>(), data.EnemyCrystalDropCountdownCounter);

            InitViews();
            // RestoreFloor replaces BuildFloor here, so the floor matches the saved one instead of
            // being generated anew.
            RestoreFloor(data);
            yield return FadeInIterator();
            _playTimer.Start();
            // Unlike a new run, a restore plays no boss encounter and takes no floor snapshot
            // before the turns resume.
            yield return DungeonRewardIf();
            yield return RunFloorsIterator();
        }

        IEnumerator ExpeditionIterator(ExpeditionResult expeditionResult)
        {
            // The expedition scene borrows the tutorial character's one-floor setup, then plays a
            // single expedition act with the result's first item, or null if it has none.
            yield return StartSpecialRunIterator(Masters.DungeonSettingMaster.TutorialCharacterMasterId);
            AddPlayerAct(new ActPlayerExpedition(Player, expeditionResult.Character, expeditionResult.Items.FirstOrDefault(), null));
            // Besides the expedition item being got, RunUntilIterator also stops when the acts
            // finish or the player dies.
            yield return RunUntilIterator(r => r == ActUpdateResultType.ExpeditionItemGot);
            yield return FadeOutIterator();
            DisposeRun();
        }

        IEnumerator OpeningIterator()
        {
            yield return StartSpecialRunIterator(Masters.DungeonSettingMaster.TutorialCharacterMasterId);
            AddPlayerAct(new ActPlayerOpening(Player, _ct));
            yield return RunUntilIterator(r => r == ActUpdateResultType.OpeningFinished);
            // The opening is marked read whenever the wait ends, including the Finished and
            // PlayerDied exits of RunUntilIterator.
            _model.DungeonModel.ReadOpening();
            yield return FadeOutIterator();
            DisposeRun();
        }

        /// <summary>
        /// A one-floor scene that is not a run: the first floor of the tutorial dungeon with the given character.
        /// </summary>
        IEnumerator StartSpecialRunIterator(int characterMasterId)
        {
            // This uses the tutorial dungeon, or the first dungeon when no dungeon is marked as
            // tutorial.
            var dungeonMaster = Masters.Dungeons.FirstOrDefault(e => e.IsTutorial) ?? Masters.Dungeons.First();
            // A character id with no master falls back to the first character.
            var characterMaster = Masters.GetCharacter(characterMasterId) ?? Masters.Characters.First();
            var (floorSeed, randomState) = CreateSeeds();
            // No action-limit infos or guardian events are passed, and the final argument is
            // false, as for a first-floor start.
            _dungeon = new Dungeon(dungeonMaster, characterMaster, Masters.Items, Masters.Aliass.First(), CalcInitialItemIdCounter(),
                floorSeed, randomState, null, null, false);
            Player = PlayerFactory.Create(characterMaster, Loc.Zero, MasterGetter);
            _playTimer = new PlayTimer();
            _achievementRecorder = new DungeonAchievementRecorder(Masters, _model.GalleryModel);
            _enemyCrystalDropCountdownManager = new EnemyCrystalDropCountdownManager(Array.Empty<int>(), 0);
            InitViews();
            BuildFloor();
            // The scene shows only the player.
            foreach (var enemy in _enemies.ToArray())
            {
                RemoveEnemy(enemy, DeathCauseType.System);
            }
            // No turn loop starts here; the caller adds its own act and drives it with
            // RunUntilIterator.
            yield return FadeInIterator();
        }

        /// <summary>
        /// This runs one UpdateActs per frame without starting or ending turns, so it only drives
        /// scripted acts. It always stops on Finished or PlayerDied, whatever isEnd says.
        /// </summary>
        IEnumerator RunUntilIterator(Func<ActUpdateResultType, bool> isEnd)
        {
            while (true)
            {
                var result = UpdateActs();
                if (isEnd(result) || result == ActUpdateResultType.Finished || result == ActUpdateResultType.PlayerDied)
                {
                    yield break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// The next item id is one above the largest id among the baggage and the storehouse. With
        /// ids 4, 9 and 12 it returns 13, and with no items at all it returns 1.
        /// </summary>
        int CalcInitialItemIdCounter()
        {
            var items = _model.BaggageItems.AsEnumerable();
            // The storehouse counts only when ItemModel is present and its storehouse is an
            // IInventory of Item; otherwise only the baggage is scanned.
            var storehouse = _model.ItemModel?.StorehouseItems as WelneLio.Inventories.IInventory<Item>;
            if (storehouse != null)
            {
                items = items.Concat(storehouse.Items);
            }
            return items.Select(e => e.Id).DefaultIfEmpty(0).Max() + 1;
        }

        void Equip(DungeonItem item)
        {
            switch (item.Type)
            {
                case ItemCategoryType.Weapon:
                    Player.EquipWeapon(item);
                    break;
                case ItemCategoryType.Shield:
                    Player.EquipShield(item);
                    break;
                case ItemCategoryType.Accessory:
                    Player.EquipAccessory(item);
                    break;
                case ItemCategoryType.Arrow:
                    Player.EquipArrow(item);
                    break;
            }
        }

        // ---- floors ----

        /// <summary>
        /// Plays floor after floor until the run ends.
        /// </summary>
        IEnumerator RunFloorsIterator()
        {
            // Each pass plays one floor to its end, then reads _runEnd to decide between another
            // floor and leaving the run.
            while (true)
            {
                yield return TurnLoopIterator();

                switch (_runEnd)
                {
                    // Case order matters. NextFloor on the bottom floor skips this case and falls
                    // to the later NextFloor case, which ends the run as a success.
                    case RunEnd.NextFloor when !_dungeon.IsBottomFloor:
                        yield return MoveNextFloorIterator();
                        break;
                    case RunEnd.PlayerDied:
                        // A death reports the last message shown; the success cases below report
                        // the dungeon name instead.
                        yield return EndRunIterator(DungeonResultType.Lose, LastMessage());
                        yield break;
                    case RunEnd.NextFloor:
                    case RunEnd.Escape:
                    case RunEnd.Cleared:
                        yield return EndRunIterator(DungeonResultType.Success, _dungeon.DungeonName);
                        yield break;
                    default:
                        // Quitting to the title leaves the interruption data for a later continue and no result.
                        yield return FadeOutIterator();
                        DisposeRun();
                        yield break;
                }
            }
        }

        IEnumerator MoveNextFloorIterator()
        {
            // During a replay, if no records are left, the run quits instead of building a floor
            // the recording never reached.
            if (IsReplaying && !_replayRecords.HasNext())
            {
                // A replay ends where its recording ends.
                _runEnd = RunEnd.QuitToTitle;
                yield break;
            }

            PlaySound(SoundEffects.SystemFloorTransition);
            yield return FadeOutIterator();
            // The lap for the floor being left stores the total elapsed seconds, not the time
            // spent on that floor. Leaving floor 2 at 300 seconds records 300 for floor 2.
            _dungeon.SetLapRecordSeconds(_dungeon.FloorNumber, (int)_playTimer.ElapsedTime.TotalSeconds);
            _dungeon.SetFloorNumber(_dungeon.FloorNumber + 1);
            // Floor progress is only written to the model during a real play, never during a
            // replay.
            if (!IsReplaying)
            {
                _model.DungeonModel.ReachFloor(_dungeon.Id, _dungeon.FloorNumber, Player.LevelValue);
            }
            // The floor turn count and _runEnd are reset before building, so TurnLoopIterator can
            // run again and popups count from the new floor's start.
            _dungeon.ResetFloorTurnCount();
            _runEnd = RunEnd.None;

            BuildFloor();
            yield return FadeInIterator();
            // The snapshot follows the fade-in, and the boss encounter and reward follow the
            // snapshot.
            SaveSnapshot(SnapshotType.FloorMoved);
            yield return EncounterBossIf();
            yield return DungeonRewardIf();
        }

        /// <summary>
        /// Builds the current floor with the floor builder and puts the player, enemies, items, traps and tips
        /// on it.
        /// </summary>
        void BuildFloor()
        {
            // The previous floor's objects and views are disposed before a new popup manager and
            // floor are made.
            ClearFloor();
            _popupEnemyManager = new PopupEnemyManager(MasterGetter.CollectFloorEnemyMasters(_dungeon.FloorId), EnemyPopupTurns);
            var builder = new FloorBuilder.FloorBuilder(_dungeon, _popupEnemyManager, MasterGetter, Random);
            var result = builder.Build(this);

            _floor = result.Floor;
            // OnFloorMoving runs before the player gets the new location and a south facing.
            Player.OnFloorMoving();
            Player.UpdateLoc(result.PlayerLoc);
            Player.UpdateDir(Dir.South);

            foreach (var enemy in result.Enemies)
            {
                AddEnemyInternal(enemy);
                // Each enemy's starting status is drawn from the shared Random when it is placed,
                // so placement order affects the results.
                enemy.ApplyStatus(enemy.GetInitialStatusType(Random));
            }
            foreach (var fieldItem in result.FieldItems)
            {
                AddFieldItem(fieldItem);
            }
            _fieldTraps.AddRange(result.FieldTraps);
            _fieldTips.AddRange(result.FieldTips);

            ShowFloor();
        }

        /// <summary>
        /// Rebuilds the saved floor from the layout seed and the saved minimap, then puts the saved objects on it.
        /// </summary>
        void RestoreFloor(DungeonInterruptionData data)
        {
            ClearFloor();
            _popupEnemyManager = new PopupEnemyManager(MasterGetter.CollectFloorEnemyMasters(_dungeon.FloorId), EnemyPopupTurns);
            var builder = new FloorBuilder.FloorBuilder(_dungeon, _popupEnemyManager, MasterGetter, Random);
            // The builder restores the layout from the dungeon's saved state and the saved minimap
            // instead of generating a new one.
            _floor = builder.Restore(data.Minimap, this);

            // The saved room index is used directly to find the room, which is then marked as the
            // enemy house with its visited flag.
            if (data.EnemyHouseRoomNo.HasValue)
            {
                var room = _floor.Rooms[data.EnemyHouseRoomNo.Value];
                room.IsEnemyHouse = true;
                room.IsEntered = data.EnemyHouseVisited;
            }

            var playerData = data.PlayerInterruptionData;
            Player.UpdateLoc(Loc.From(playerData.Loc));
            Player.UpdateDir(playerData.Dir);

            foreach (var enemyData in data.EnemyInterruptionDataArray ?? Array.Empty<EnemyInterruptionData>())
            {
                // Enemies, items, traps and tips whose master is no longer found are skipped, not
                // failed on.
                var master = MasterGetter.FindEnemyMaster(enemyData.EnemyId);
                if (master == null)
                {
                    continue;
                }
                // A stolen item is rebuilt from its own master, so the enemy can drop it again
                // later.
                DungeonItem stolenItem = null;
                if (enemyData.StolenItem != null)
                {
                    stolenItem = DungeonItemFactory.CreateFromInterruptionData(enemyData.StolenItem,
                        MasterGetter.FindItemMaster(enemyData.StolenItem.Item.MasterId));
                }
                var enemy = EnemyFactory.Create(enemyData, stolenItem, master, DungeonSettingMaster);
                AddEnemyInternal(enemy);
                // Unlike BuildFloor, no initial status is rolled; the saved status is restored
                // instead.
                enemy.RestoreStatus(enemyData.StatusData, null);
            }

            foreach (var itemData in data.ItemInterruptionDataArray ?? Array.Empty<ItemInterruptionData>())
            {
                var master = MasterGetter.FindItemMaster(itemData.Item.MasterId);
                if (master == null)
                {
                    continue;
                }
                var fieldItem = FieldItemFactory.Create(DungeonItemFactory.CreateFromInterruptionData(itemData, master), Loc.From(itemData.Loc));
                // A saved discovered item is discovered again before being added to the field.
                if (itemData.IsDiscovered)
                {
                    fieldItem.OnDiscovered(false);
                }
                AddFieldItem(fieldItem);
            }

            foreach (var trapData in data.TrapInterruptionDataArray ?? Array.Empty<TrapInterruptionData>())
            {
                var master = MasterGetter.FindTrapMaster(trapData.TrapId);
                if (master != null)
                {
                    _fieldTraps.Add(FieldTrapFactory.Create(trapData, master));
                }
            }

            foreach (var tipsData in data.TipsInterruptionDataArray ?? Array.Empty<TipsInterruptionData>())
            {
                var master = MasterGetter.FindTipsMaster(tipsData.TipsId);
                if (master != null)
                {
                    _fieldTips.Add(new FieldTips(master, Loc.From(tipsData.Loc)));
                }
            }

            ShowFloor();
        }

        /// <summary>
        /// Draws the floor and brings what the player sees up to date.
        /// </summary>
        void ShowFloor()
        {
            // A new map view is made for each floor; ClearFloor disposed the previous one.
            _mapView = new MapView(_floor.Map);
            // A boss floor's stairs stay hidden until its boss falls (OnBossDied shows them).
            if (_enemies.Any(e => e.IsBoss && e.Hp > 0))
            {
                _floor.HideStairs();
            }
            // The dungeon's cleared help waits on the last floor until its stairs are stepped on (OnPlayerMoved).
            if (IsBottomFloor && _dungeon.ClearedHelpMasterId.HasValue)
            {
                _helpQueue.Put(_dungeon.ClearedHelpMasterId.Value, GameState.DungeonCleared);
            }
            // Reveal flags, the turn start, the dash direction, pending acts and the
            // adjacent-enemy memory are reset so nothing from the last floor carries over.
            _isFloorEnemyRevealed = false;
            _isFloorItemRevealed = false;
            _isTurnStarted = false;
            _dashDir = null;
            _actUpdater.Clear();
            _adjacentEnemyChecker.ClearPrev();

            var room = _floor.FindRoom(Player.Loc);
            // A null room means the player stands in a passage. The passage is mapped, taking
            // blindness into account, and the passage spotlight is moved.
            if (room == null)
            {
                _floor.Map.MappingModel.VisitPassage(Player.Loc, Player.IsBlindness);
                UpdatePassageSpotlightPosition(Player.Position);
            }
            UpdateSpotlight(Player.Loc);
            // Standing in a room runs both the entering and entered handlers with false as their
            // last argument.
            if (room != null)
            {
                OnRoomEntering(room, Player.Loc, false);
                OnRoomEntered(room, Player.Loc, false);
            }
            // Enemy, trap and item visibility are updated after the spotlight and room handling,
            // which they depend on.
            UpdateEnemyVisible();
            UpdateFieldTrapVisible();
            UpdateFieldItemVisible();
            Player.SyncCameraPosition();
        }

        /// <summary>
        /// Takes the current floor's objects and drawing away.
        /// </summary>
        void ClearFloor()
        {
            // Enemies and traps are disposed before their lists are cleared, while tips are only
            // cleared. Pending jobs are dropped with the floor.
            foreach (var enemy in _enemies)
            {
                enemy.Dispose();
            }
            _enemies.Clear();
            ClearFieldItems();
            foreach (var trap in _fieldTraps)
            {
                trap.Dispose();
            }
            _fieldTraps.Clear();
            _fieldTips.Clear();
            _jobs.Clear();
            // The null checks let ClearFloor run before any floor has been built.
            _mapView?.Dispose();
            _mapView = null;
            _popupEnemyManager?.Dispose();
            _popupEnemyManager = null;
        }

        void DisposeRun()
        {
            ClearFloor();
            // The transition is disposed here, so FadeInIterator and FadeOutIterator become no-ops
            // afterwards.
            _floorTransition?.Dispose();
            _floorTransition = null;
            Player?.Dispose();
            _playTimer?.Stop();
        }

        IEnumerator FadeInIterator()
        {
            // With no transition, both fades finish at once.
            if (_floorTransition == null)
            {
                yield break;
            }
            // The last argument is true only when replaying and the replay manager asks for
            // recording to start.
            yield return _floorTransition.FadeInAsync(_dungeon.DungeonName, _dungeon.FloorNumber, _dungeon.FloorCount,
                _playTimer?.ElapsedTime, IsReplaying && _replayManager.ShouldEveryplayStartRecording);
        }

        IEnumerator FadeOutIterator()
        {
            if (_floorTransition == null)
            {
                yield break;
            }
            yield return _floorTransition.FadeOutAsync();
        }

        IEnumerator EncounterBossIf()
        {
            // The first boss on the floor triggers the encounter. HideUi runs before the boss
            // event plays any drama.
            var boss = _enemies.FirstOrDefault(e => e.IsBoss);
            if (boss == null)
            {
                yield break;
            }
            HideUi();
            yield return DungeonEvent.EncounterBoss(boss, dramaId => WaitTask(PlayDrama(DramaCategory.General, dramaId, _ct)), this);
        }

        // ---- turns ----

        /// <summary>
        /// Turn after turn on the current floor until the run leaves it.
        /// </summary>
        IEnumerator TurnLoopIterator()
        {
            // The loop runs until something sets _runEnd: an act result, a death or the stairs
            // check.
            while (_runEnd == RunEnd.None)
            {
                // _isTurnStarted keeps a quick player's second choice inside the same turn from
                // starting the turn again.
                if (!_isTurnStarted)
                {
                    StartTurn();
                }

                if (Player.ActCount > 0 && Player.Hp > 0)
                {
                    Act act = null;
                    var record = PlayerActRecord.Discard;
                    // Choosing may take many frames; one frame passes between tries so input can
                    // arrive.
                    while (act == null && _runEnd == RunEnd.None)
                    {
                        yield return ChoosePlayerActIterator((a, r) => { act = a; record = r; });
                        if (act == null && _runEnd == RunEnd.None)
                        {
                            yield return null;
                        }
                    }
                    // A null act here means _runEnd was set while waiting, so the floor ends
                    // without running acts.
                    if (act == null)
                    {
                        break;
                    }
                    AddPlayerAct(act, record);
                }

                // Enemy acts run even when the player had no act to choose, such as when the
                // player is dead or has no act count left.
                yield return RunActsIterator();
                if (_runEnd != RunEnd.None)
                {
                    break;
                }

                // A quick player (or one whose act came to nothing, as a blow at a fallen boss) chooses again before
                // the turn ends, in a later frame, so that one press is one act.
                if (Player.ActCount > 0 && Player.Hp > 0)
                {
                    yield return null;
                    continue;
                }

                // The turn ends only when the player has no acts left in it.
                EndTurn();
                if (Player.Hp <= 0)
                {
                    yield return PlayerDiedIterator();
                }
                else if (Player.Loc == _floor.StairsLoc && _floor.IsStairsVisible && _runEnd == RunEnd.None)
                {
                    // Standing on the stairs at the end of a turn takes the player down.
                    _runEnd = RunEnd.NextFloor;
                }
            }
        }

        void StartTurn()
        {
            Player.OnTurnStart();
            // Enemies are walked over a copy, because their handlers may change _enemies.
            foreach (var enemy in _enemies.ToArray())
            {
                enemy.OnTurnStart();
            }
            _isTurnStarted = true;
        }

        void EndTurn()
        {
            // The count is increased before it is read, so OnTurnEnd, the jobs and the popup check
            // all see the turn that just ended.
            _dungeon.IncreaseTurnCount();
            var turn = _dungeon.FloorTurnCount;
            Player.OnTurnEnd(turn, true, Random);
            foreach (var enemy in _enemies.ToArray())
            {
                enemy.OnTurnEnd(turn, true, Random);
            }
            _replayManager.OnTurnEnded();
            RunJobs(turn);
            PopupEnemyIfNeeded();

            // A mid-floor snapshot is saved only when an act in this turn flagged it. The act
            // updater is then cleared for the next turn.
            if (_actUpdater.ShouldSaveInterruptionData)
            {
                SaveSnapshot(SnapshotType.FloorEventOccured);
            }
            _actUpdater.Clear();
            _isTurnStarted = false;
            // The elapsed time is published once per turn end, not every frame.
            _elapsedTime.Value = _playTimer.ElapsedTime;
        }

        /// <summary>
        /// Every so many floor turns an enemy of the floor appears in a room the player is not in.
        /// </summary>
        void PopupEnemyIfNeeded()
        {
            // Popups are off while suppressed and in tutorial and puzzle dungeons.
            if (IsSuppressPopupEnemy || IsTutorialDungeon || IsPuzzleDungeon)
            {
                return;
            }
            // An enemy appears only on turns that are a multiple of EnemyPopupTurns. With 30, that
            // is turns 30, 60 and 90, and only while the floor can hold more enemies.
            if (_dungeon.FloorTurnCount % _popupEnemyManager.EnemyPopupTurns != 0 || GetPlaceableEnemyRemainCount() <= 0)
            {
                return;
            }
            var ids = _popupEnemyManager.PickUpPopupEnemyIds(1, Random);
            if (ids.Length == 0)
            {
                return;
            }
            // Candidates are room cells outside the player's room that can take a character and
            // have no trap. With none available, no enemy appears this time.
            var candidates = _floor.CollectRoomCellLocs()
                .Where(e => !_floor.IsSameRoom(e, Player.Loc) && CanPlaceCharacter(e, true) && FindFieldTrap(e) == null)
                .ToArray();
            if (candidates.Length == 0)
            {
                return;
            }
            var loc = candidates.Choose(Random);
            PlaceEnemy(ids[0], loc, Dirs.RandomDir(Random), false);
        }

        void RunJobs(int turn)
        {
            // Jobs are walked over a copy so that finished jobs can be removed during the loop.
            foreach (var job in _jobs.ToArray())
            {
                job.Update(turn);
                if (job.Finished)
                {
                    _jobs.Remove(job);
                }
            }
        }

        ActUpdateResultType UpdateActs()
        {
            // A single step of the act updater reports one result, and the callers decide what it
            // means for the turn and the run.
            return _actUpdater.Update(Player, _enemies, _fieldItems, _floor, _strategy,
                _dungeon.SquallEventManager, _dungeon.GuardianEventManager, this);
        }

        /// <summary>
        /// Runs the acts of the turn until they are all done, and answers what they report.
        /// </summary>
        IEnumerator RunActsIterator()
        {
            // UpdateActs runs once per frame until Finished, or until a result ends the floor or
            // the run.
            while (true)
            {
                var result = UpdateActs();
                switch (result)
                {
                    case ActUpdateResultType.Finished:
                        yield break;
                    case ActUpdateResultType.PlayerDied:
                        yield return PlayerDiedIterator();
                        // After a revival, _runEnd stays None, so the acts keep running in this
                        // same turn.
                        if (_runEnd != RunEnd.None)
                        {
                            yield break;
                        }
                        break;
                    case ActUpdateResultType.MoveNextFloorRequested:
                        _runEnd = RunEnd.NextFloor;
                        yield break;
                    case ActUpdateResultType.JustFinishedPlayerMoveActAndPlayDramaRequested:
                        yield return PlayRequestedHelpsIterator();
                        break;
                    case ActUpdateResultType.EscapeDungeonWithAllItemsRequested:
                        // Each escape result records how much the player keeps, and
                        // KeepItemsOnEscape applies that choice at the end of the run.
                        _escapeType = SkillEscapeDungeonType.All;
                        _runEnd = RunEnd.Escape;
                        yield break;
                    case ActUpdateResultType.EscapeDungeonWithOnlyEquipmentsRequested:
                        _escapeType = SkillEscapeDungeonType.Equipment;
                        _runEnd = RunEnd.Escape;
                        yield break;
                    case ActUpdateResultType.EscapeDungeonWithOnlyWeaponAndShieldRequested:
                        _escapeType = SkillEscapeDungeonType.WeaponAndShield;
                        _runEnd = RunEnd.Escape;
                        yield break;
                }
                // Results not handled above, including help playback after a death or a revival,
                // wait one frame and then step again.
                yield return null;
            }
        }

        /// <summary>
        /// A revival item brings the fallen player back once; otherwise the run is lost.
        /// </summary>
        IEnumerator PlayerDiedIterator()
        {
            // One revival item is used up per death, and the message names the player and that
            // item.
            if (Player.HasItem(SkillType.Revive, false, out var reviveItem))
            {
                Player.RemoveItem(reviveItem);
                Player.Revive();
                Player.InitializationAtRevive(_floor.IsEnteredEnemyHouse);
                Player.PlayWalk();
                yield return MessageWithWait(string.Format(TermDefinition.DungeonPage.UsePotionFormat, Player.Name, MessageManager.MessageItemName(reviveItem)));
                yield break;
            }

            // Pending acts are dropped before the death pose, and the half-second wait lets it
            // show before _runEnd ends the floor.
            _actUpdater.Clear();
            Player.PlayDamage(Player.Dir);
            yield return new WaitForSeconds(0.5f);
            _runEnd = RunEnd.PlayerDied;
        }

        /// <summary>
        /// Ends the run in a result that the dungeon page settles; a replay keeps nothing.
        /// </summary>
        IEnumerator EndRunIterator(DungeonResultType resultType, string outlineMessage)
        {
            // A stopped timer reads zero, so the run's time is taken first.
            var elapsedSeconds = (int)_playTimer.ElapsedTime.TotalSeconds;
            _playTimer.Stop();
            // A lost run leaves its last lap unset here.
            if (resultType == DungeonResultType.Success)
            {
                // A cleared run's laps end with its last floor; the lap list adds that row only to a run not cleared.
                _dungeon.SetLapRecordSeconds(_dungeon.FloorNumber, elapsedSeconds);
            }
            // Replays and runs with no result manager save no result and keep their interruption
            // data.
            if (!IsReplaying && _dungeonResultManager != null)
            {
                if (_runEnd == RunEnd.Escape)
                {
                    // Items are removed before the player data is taken, so the saved result holds
                    // only what the escape kept.
                    KeepItemsOnEscape();
                }
                var playerData = Player.ToInterruptionData(_replayManager);
                _dungeonResultManager.Save(resultType, _dungeon.Id, _dungeon.DungeonTurnCount, _dungeon.FloorTurnCount,
                    _dungeon.FloorNumber, elapsedSeconds, _dungeon.LapRecordsSeconds,
                    _dungeon.IsStartFromCheckpoint, outlineMessage, _dungeon.CharacterMaster.Id, playerData,
                    _replayManager.CreateReplayData(resultType), _achievementRecorder.GetGalleryAchievements(),
                    _dungeon.InitialItemIdCounter);
                // The interruption data is deleted only after the result is saved, so the finished
                // run cannot be continued.
                _interruptionManager.Delete();
            }
            yield return FadeOutIterator();
            DisposeRun();
        }

        /// <summary>
        /// An escape that keeps only the equipment, or only the weapon and shield, leaves the rest behind.
        /// </summary>
        void KeepItemsOnEscape()
        {
            if (_escapeType == SkillEscapeDungeonType.All)
            {
                return;
            }
            foreach (var item in Player.Items.ToArray())
            {
                // With Equipment, every equipped item is kept; otherwise only the equipped weapon
                // and shield are. An equipped accessory is therefore lost in the WeaponAndShield
                // case.
                var keep = _escapeType == SkillEscapeDungeonType.Equipment
                    ? Player.IsEquipItem(item)
                    : item == Player.EquippedWeapon || item == Player.EquippedShield;
                if (!keep)
                {
                    Player.RemoveItem(item);
                }
            }
        }

        string LastMessage()
        {
            var last = Msg.Messages.LastOrDefault();
            // The lines of the last message entry are joined with newlines; with no messages the
            // result is an empty string.
            return last == null ? string.Empty : string.Join("\n", last);
        }

        // ---- saving ----

        /// <summary>
        /// The run as the interruption storage keeps it.
        /// </summary>
        public DungeonInterruptionData ToInterruptionData()
        {
            return _dungeon.ToInterruptionData(Player, _enemies, _fieldItems, _fieldTraps, _fieldTips, _floor, _replayManager,
                _playTimer, _achievementRecorder, _enemyCrystalDropCountdownManager);
        }

        /// <summary>
        /// Saves the run for a later continue, taking a replay snapshot when the recording asks for one.
        /// </summary>
        public void SaveSnapshot()
        {
            // The public overload always saves as a floor event, so a replay snapshot is taken
            // only when the recording requires one.
            SaveSnapshot(SnapshotType.FloorEventOccured);
        }

        void SaveSnapshot(SnapshotType snapshotType)
        {
            // Nothing is saved while the replay manager is not recording, and that includes the
            // interruption data.
            if (!_replayManager.IsRecording)
            {
                return;
            }
            var data = ToInterruptionData();
            // A floor move always takes a replay snapshot with the configured floor replay turns,
            // while other events take one only on request. The interruption data is saved in
            // either case.
            if (snapshotType == SnapshotType.FloorMoved)
            {
                _replayManager.Snapshot(data, snapshotType, DungeonSettingMaster.FloorReplayTurns);
            }
            else if (_replayManager.IsRequireSnapshot())
            {
                _replayManager.Snapshot(data, snapshotType, null);
            }
            _interruptionManager.Save(data, _replayManager);
        }
    }
}
