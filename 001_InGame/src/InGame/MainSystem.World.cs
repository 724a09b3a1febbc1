using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// What the acts, skills and procs ask of the dungeon: the map, the characters, the items and traps on the
    /// floor, the randomness and the running of coroutines.
    /// </summary>
    public partial class MainSystem
    {
        // ---- coroutines and the turn engine ----

        /// <summary>
        /// Runs the coroutines side by side and ends when the last of them has ended.
        /// </summary>
        public IEnumerator Parallel(params IEnumerator[] routines)
        {
            var wrappers = routines.Where(e => e != null).Select(e => new CoroutineWrapper(e, this)).ToArray();
            while (wrappers.Any(e => !e.IsFinished))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs a cutscene that the page's navigation may cancel; the task ends with it, cancelled when it was.
        /// </summary>
        public Task OpeningAsync(Func<CancellationToken, IEnumerator> body, CancellationToken ct)
        {
            var completion = new TaskCompletionSource<bool>();
            var source = CancellationTokenSource.CreateLinkedTokenSource(ct, _ct);
            StartCoroutine(OpeningIterator(body(source.Token), source, completion));
            return completion.Task;
        }

        IEnumerator OpeningIterator(IEnumerator body, CancellationTokenSource source, TaskCompletionSource<bool> completion)
        {
            var wrapper = new CoroutineWrapper(body, this);
            while (!wrapper.IsFinished && !source.IsCancellationRequested)
            {
                yield return null;
            }
            if (source.IsCancellationRequested)
            {
                completion.TrySetCanceled();
            }
            else
            {
                completion.TrySetResult(true);
            }
            source.Dispose();
        }

        /// <summary>
        /// Keeps a piece of work to do at the end of each turn until it reports that it is done.
        /// </summary>
        public void ReserveJob(Func<int, bool> job)
        {
            _jobs.Add(new Job(job));
        }

        /// <summary>
        /// Whether the acts running now end the turn: the player has no action left in it.
        /// </summary>
        public bool IsElapseTurn()
        {
            return Player.ActCount <= 0;
        }

        public void AddAct(Act act)
        {
            _actUpdater.Add(act);
        }

        /// <summary>
        /// After each act of the player: a throw goes on the record, and what can be seen and the minimap follow
        /// the player.
        /// </summary>
        public void OnPlayerActFinished()
        {
            if (_actRecordedWhenFinished != null && _actRecordedWhenFinished.IsFinished)
            {
                RecordPlayerAct(_actRecordedWhenFinished.ToPlayerActRecord());
                _actRecordedWhenFinished = null;
            }
            UpdateEnemyVisible();
            UpdateFieldItemVisible();
            UpdateMinimap();
        }

        /// <summary>
        /// The player's walk has ended on a new cell: the light, the map and the rooms follow.
        /// </summary>
        public void OnPlayerMoved(Loc src, Loc dst)
        {
            var prevRoom = _floor.FindRoom(src);
            var room = _floor.FindRoom(dst);
            if (room == null)
            {
                _floor.Map.MappingModel.VisitPassage(dst, Player.IsBlindness);
                UpdatePassageSpotlightPosition(Player.Position);
            }
            UpdateSpotlight(dst);
            if (room != null && room != prevRoom)
            {
                OnRoomEntering(room, dst);
                OnRoomEntered(room, dst);
            }
            UpdateEnemyVisible();
            UpdateFieldItemVisible();
            // The step that clears the dungeon plays its cleared help when the walk is over (ActUpdater).
            if (IsBottomFloor && dst == _floor.StairsLoc && _floor.IsStairsVisible)
            {
                _helpQueue.Transfer(GameState.DungeonCleared);
            }
        }

        /// <summary>
        /// The reactions the enemies hit in the last act have queued (warping, splitting, blasting) run next,
        /// before anything else.
        /// </summary>
        public void PassiveEnemyActionIf()
        {
            foreach (var enemy in _enemies.ToArray())
            {
                if (enemy.Hp <= 0)
                {
                    continue;
                }
                switch (enemy.PassiveAct)
                {
                    case EnemyPassiveAct.Warp:
                        _actUpdater.Add(new ActEnemyPassiveWarp(enemy), ActPriority.Highest);
                        break;
                    case EnemyPassiveAct.Division:
                    {
                        var locs = enemy.Loc.Neighbors().InplaceShuffle(Random).Where(e => CanPlaceCharacter(e, true)).ToArray();
                        if (locs.Length > 0)
                        {
                            _actUpdater.Add(new ActEnemyPassiveDivision(enemy, locs[0]), ActPriority.Highest);
                        }
                        break;
                    }
                    case EnemyPassiveAct.Blast:
                        _actUpdater.Add(new ActEnemySkillAttack(enemy, Player, enemy.Loc), ActPriority.Highest);
                        break;
                }
                enemy.ClearPassiveAct();
            }
        }

        // ---- randomness ----

        /// <summary>A chance in percent on the game-logic random.</summary>
        public bool IsFire(int percent)
        {
            return Utils.IsFire(percent, Random);
        }

        /// <summary>A chance in parts per ten thousand on the game-logic random.</summary>
        public bool IsFirePermyriad(int permyriad)
        {
            return Utils.IsFirePermyriad(permyriad, Random);
        }

        // ---- the map ----

        public Room FindRoom(Loc loc)
        {
            return _floor.FindRoom(loc);
        }

        public bool IsWallCell(Loc loc)
        {
            return _floor.IsWallCell(loc);
        }

        public bool IsPassageCell(Loc loc)
        {
            return _floor.IsPassageCell(loc);
        }

        public bool CanPlaceCharacter(Loc loc, bool disallowWaterCell = false)
        {
            return _floor.InFloor(loc) && _floor.CanPlaceCharacter(loc, Player.Loc, _enemies, disallowWaterCell);
        }

        public bool CanPlaceItem(Loc loc)
        {
            return _floor.InFloor(loc) && _floor.CanPlaceItem(loc, _fieldItems, _fieldTraps);
        }

        /// <summary>
        /// The last cell before the first wall straight ahead.
        /// </summary>
        public Loc FindFrontWall(Loc loc, Dir dir)
        {
            var current = loc;
            while (_floor.InFloor(current.Forward(dir)) && _floor.CanAdvance(current, dir, true))
            {
                current = current.Forward(dir);
            }
            return current;
        }

        /// <summary>
        /// Walks straight ahead from a cell until a character, a wall or the end of the range.
        /// </summary>
        public FindFrontResult FindFrontCharacter(Loc loc, Dir dir, int range)
        {
            return FindFront(loc, dir, range, true);
        }

        /// <summary>
        /// As <see cref="FindFrontCharacter"/>, passing the player by.
        /// </summary>
        public FindFrontResult FindFrontEnemy(Loc loc, Dir dir, int range)
        {
            return FindFront(loc, dir, range, false);
        }

        FindFrontResult FindFront(Loc loc, Dir dir, int range, bool includesPlayer)
        {
            var prev = loc;
            var current = loc;
            for (var step = 0; step < range; step++)
            {
                var next = current.Forward(dir);
                if (!_floor.InFloor(next))
                {
                    return new FindFrontResult(FindFrontResultType.Finish, current, prev);
                }
                // A shot that starts inside a wall (a trap's arrow) comes out of it whatever the corners.
                if (!(step == 0 && _floor.IsWallCell(current)) && !_floor.CanAdvance(current, dir, true))
                {
                    return new FindFrontResult(FindFrontResultType.Wall, next, current);
                }
                prev = current;
                current = next;
                CharacterBase target = FindEnemy(current);
                if (target == null && includesPlayer && Player.Loc == current)
                {
                    target = Player;
                }
                if (target != null)
                {
                    return new FindFrontResult(FindFrontResultType.Target, current, prev, target);
                }
            }
            return new FindFrontResult(FindFrontResultType.Destination, current, prev);
        }

        public FloorScanResult ScanFloor(IEnumerable<Loc> locs)
        {
            var array = locs.ToArray();
            var cells = array.Select(e => _floor.GetCell(e)).ToArray();
            var enemies = array.Select(FindEnemy).Where(e => e != null).Distinct().ToArray();
            return new FloorScanResult(array, cells, enemies);
        }

        /// <summary>
        /// Whether the player, on the given cell, sees the other cell: beside him always, in the same lit room,
        /// or anywhere once the floor's enemies are revealed. A blind player sees only beside him.
        /// </summary>
        public bool IsVisibleFromPlayer(Loc loc, Loc playerNextLoc)
        {
            if (loc.ChebyshevDistance(playerNextLoc) <= 1)
            {
                return true;
            }
            if (Player.IsBlindness)
            {
                return false;
            }
            if (_isFloorEnemyRevealed)
            {
                return true;
            }
            return _floor.IsSameRoomIncludeingOuterEntrance(loc, playerNextLoc);
        }

        /// <summary>
        /// A walk the player sees neither the start nor the end of needs no animation.
        /// </summary>
        public bool CanSkipEnemyMoveAnimation(Loc src, Loc dst, Loc playerNextLoc)
        {
            return !IsVisibleFromPlayer(src, playerNextLoc) && !IsVisibleFromPlayer(dst, playerNextLoc);
        }

        public bool InScreen(Enemy enemy)
        {
            return Utils.InScreen(enemy, this);
        }

        // ---- what the player sees ----

        public void UpdateSpotlight(Loc loc)
        {
            _mapView?.UpdateSpotlight(loc, Player.IsBlindness, false);
        }

        public void UpdatePassageSpotlightPosition(Vector3 position)
        {
            _mapView?.UpdatePassageSpotlightPosition(position);
        }

        public void UpdateMinimap()
        {
            var room = _floor.FindRoom(Player.Loc);
            if (room != null)
            {
                _floor.Map.MappingModel.VisitRoom(room, Player.IsBlindness);
            }
            else
            {
                _floor.Map.MappingModel.VisitPassage(Player.Loc, Player.IsBlindness);
            }
        }

        public void ForgetMinimap()
        {
            _floor.Map.MappingModel.Clear();
            UpdateMinimap();
        }

        public void RevealMinimap()
        {
            _floor.RevealMinimap();
        }

        /// <summary>
        /// Traps show once found, unless the player is blind.
        /// </summary>
        public void UpdateFieldTrapVisible()
        {
            foreach (var trap in _fieldTraps)
            {
                trap.Visible = trap.IsDiscovered && !Player.IsBlindness;
            }
        }

        /// <summary>
        /// Enemies show where the player sees them; a ghost shows only to a player who sees ghosts.
        /// </summary>
        public void UpdateEnemyVisible()
        {
            foreach (var enemy in _enemies)
            {
                var visible = enemy.Locs.Any(e => IsVisibleFromPlayer(e, Player.Loc));
                if (enemy.IsGhostFamily && !Player.IsVisibleGhost)
                {
                    visible = false;
                }
                enemy.Visible = visible;
            }
        }

        /// <summary>
        /// Items are found when the player sees their cell, and stay found.
        /// </summary>
        void UpdateFieldItemVisible()
        {
            foreach (var fieldItem in _fieldItems)
            {
                if (!fieldItem.IsDiscovered && (_isFloorItemRevealed || IsVisibleFromPlayer(fieldItem.Loc, Player.Loc)))
                {
                    fieldItem.OnDiscovered(Player.IsBlindness);
                }
            }
        }

        public void RevealFloorEnemyAll()
        {
            _isFloorEnemyRevealed = true;
            UpdateEnemyVisible();
        }

        public void RevealFloorItemAll()
        {
            _isFloorItemRevealed = true;
            UpdateFieldItemVisible();
        }

        /// <summary>
        /// Before the player stands in a room: it is lit and goes on the map.
        /// </summary>
        public void OnRoomEntering(Room room, Loc loc, bool isPlayEffect = true)
        {
            _floor.Map.MappingModel.VisitRoom(room, Player.IsBlindness);
            UpdateSpotlight(loc);
        }

        /// <summary>
        /// After the player stands in a room: a monster house wakes up the first time.
        /// </summary>
        public void OnRoomEntered(Room room, Loc loc, bool isPlayEffect = true)
        {
            var isFirstEntry = !room.IsEntered;
            room.IsEntered = true;
            if (room.IsEnemyHouse && isFirstEntry)
            {
                foreach (var enemy in _enemies.Where(e => room.IsInside(e.Loc)))
                {
                    enemy.RemoveStatusSleepFamily();
                }
                if (isPlayEffect)
                {
                    PlaySound(Musics.BgmEnemyHouse);
                }
            }
            UpdateEnemyVisible();
            UpdateFieldItemVisible();
        }

        // ---- characters ----

        public Enemy FindEnemy(Loc loc)
        {
            for (var i = 0; i < _enemies.Count; i++)
            {
                if (_enemies[i].Locs.Contains(loc))
                {
                    return _enemies[i];
                }
            }
            return null;
        }

        public bool ExistsEnemy(Loc loc)
        {
            return FindEnemy(loc) != null;
        }

        /// <summary>The enemies on the eight cells around a cell.</summary>
        public Enemy[] CollectNeighborEnemies(Loc loc)
        {
            return loc.Neighbors().Select(FindEnemy).Where(e => e != null).Distinct().ToArray();
        }

        public Enemy[] CollectEnemyInRoomIncludingOuterEntrance(Room room)
        {
            return _enemies.Where(e => e.Locs.Any(l => room.IsInside(l) || room.IsOuterEntrance(l))).ToArray();
        }

        /// <summary>The enemies on the straight line ahead up to the first wall.</summary>
        public Enemy[] CollectFrontEnemyThroughToWall(Loc loc, Dir dir)
        {
            var result = new List<Enemy>();
            var current = loc;
            while (_floor.InFloor(current.Forward(dir)) && _floor.CanAdvance(current, dir, true))
            {
                current = current.Forward(dir);
                var enemy = FindEnemy(current);
                if (enemy != null && !result.Contains(enemy))
                {
                    result.Add(enemy);
                }
            }
            return result.ToArray();
        }

        /// <summary>The enemies on the straight line ahead up to the edge of the map, through walls.</summary>
        public IEnumerable<Enemy> CollectFrontEnemyThroughToEdge(Loc loc, Dir dir)
        {
            var current = loc.Forward(dir);
            while (_floor.InFloor(current))
            {
                var enemy = FindEnemy(current);
                if (enemy != null)
                {
                    yield return enemy;
                }
                current = current.Forward(dir);
            }
        }

        public int CountEnemies(Func<Enemy, bool> predicate)
        {
            return _enemies.Count(predicate);
        }

        public IEnumerable<Enemy> GetEnemies()
        {
            return _enemies;
        }

        public Enemy[] ChooseEnemies(Func<Enemy, bool> predicate)
        {
            return _enemies.Where(predicate).ToArray();
        }

        public LocatableObjectFinder<Enemy> CreateEnemyFinder()
        {
            return new LocatableObjectFinder<Enemy>(_enemies, loc => _floor.FindRoom(loc)?.Id);
        }

        /// <summary>
        /// Puts a new enemy of the given master on a cell, facing the given way.
        /// </summary>
        public Enemy PlaceEnemy(int enemyMasterId, Loc loc, Dir dir, bool isEvent)
        {
            var master = MasterGetter.FindEnemyMaster(enemyMasterId);
            if (master == null)
            {
                return null;
            }
            var enemy = EnemyFactory.Create(master, loc, DungeonSettingMaster);
            enemy.UpdateDir(dir);
            AddEnemy(enemy);
            enemy.PlayWalk();
            return enemy;
        }

        public void AddEnemy(Enemy enemy)
        {
            AddEnemyInternal(enemy);
            enemy.Visible = enemy.Locs.Any(e => IsVisibleFromPlayer(e, Player.Loc));
        }

        void AddEnemyInternal(Enemy enemy)
        {
            _enemies.Add(enemy);
            enemy.Position = enemy.Loc.ToPosition();
        }

        /// <summary>
        /// Takes an enemy off the floor, after its death or when it goes away.
        /// </summary>
        public void RemoveEnemy(Enemy enemy, DeathCauseType deathCauseType)
        {
            if (_enemies.Remove(enemy))
            {
                enemy.Visible = false;
                enemy.Dispose();
            }
        }

        /// <summary>
        /// An enemy splits off a copy of the given master on a cell; the copy shares the original's wounds
        /// unless the split heals.
        /// </summary>
        public IEnumerator DivideEnemy(Enemy src, int cloneEnemyMasterId, Loc loc, bool isHeal = false)
        {
            if (GetPlaceableEnemyRemainCount() <= 0 || !CanPlaceCharacter(loc, !src.CanMoveWater))
            {
                yield break;
            }
            PlaySound(SoundEffects.EnemyDivide);
            var clone = PlaceEnemy(cloneEnemyMasterId, loc, src.Dir, false);
            if (clone == null)
            {
                yield break;
            }
            if (!isHeal)
            {
                clone.SwapHp(src.Hp);
            }
            yield return SSEffect.Smoke(loc);
        }

        public int GetPlaceableEnemyRemainCount()
        {
            return Math.Max(0, MaxEnemyCount - _enemies.Count);
        }

        /// <summary>
        /// Enemies to summon: the enemy the summoning skill names, or the floor's own enemies when it names
        /// none.
        /// </summary>
        public int[] PickUpSummonEnemyIds(int count, int summonGroup)
        {
            var master = MasterGetter.FindEnemyMaster(summonGroup);
            if (master == null)
            {
                return _popupEnemyManager.PickUpPopupEnemyIds(count, Random);
            }
            return Enumerable.Repeat(master.Id, count).ToArray();
        }

        /// <summary>
        /// An enemy to transform into: one of the floor's own enemies, or any ordinary enemy, other than those
        /// the predicate names.
        /// </summary>
        public int? PickUpEnemyTransformationId(Predicate<EnemyMaster> exclude, bool isOnlyFloorPopup)
        {
            EnemyMaster[] candidates;
            if (isOnlyFloorPopup)
            {
                var floorIds = MasterGetter.CollectFloorEnemyMasters(_dungeon.FloorId).Select(e => e.EnemyId).ToArray();
                candidates = MasterGetter.FilterEnemyMaster(e => floorIds.Contains(e.Id) && !exclude(e));
            }
            else
            {
                candidates = MasterGetter.FilterEnemyMaster(e => !e.IsBoss && !e.IsQuad && !exclude(e));
            }
            if (candidates.Length == 0)
            {
                return null;
            }
            return candidates.Choose(Random).Id;
        }

        /// <summary>
        /// Sends a character to a random free cell of another room.
        /// </summary>
        public IEnumerator Warp(CharacterBase target)
        {
            var locs = _floor.CollectRoomCellLocs()
                .Where(e => !_floor.IsSameRoom(e, target.Loc) && CanPlaceCharacter(e, true) && FindFieldTrap(e) == null)
                .ToArray();
            if (locs.Length == 0)
            {
                yield break;
            }
            yield return WarpTo(target, locs.Choose(Random));
        }

        /// <summary>
        /// Sends the player to a free cell of the room with the stairs.
        /// </summary>
        public IEnumerator WarpStairsRoom(Player player)
        {
            var room = _floor.FindRoom(_floor.StairsLoc);
            var locs = room == null ? Array.Empty<Loc>() : room.RoomCellLocs
                .Where(e => e != _floor.StairsLoc && CanPlaceCharacter(e, true))
                .ToArray();
            if (locs.Length == 0)
            {
                yield break;
            }
            yield return WarpTo(player, locs.Choose(Random));
        }

        IEnumerator WarpTo(CharacterBase target, Loc loc)
        {
            PlaySound(SoundEffects.EffectWarp);
            var src = target.Loc;
            yield return CAction.Warp(target);
            target.UpdateLoc(loc);
            target.Position = loc.ToPosition();
            if (target is Player)
            {
                OnPlayerMoved(src, loc);
            }
            else
            {
                target.Visible = IsVisibleFromPlayer(loc, Player.Loc);
            }
            target.PlayWalk();
        }

        /// <summary>
        /// An enemy brought to capture joins the player's records as tamed and leaves the floor.
        /// </summary>
        public IEnumerator OnCaptureEnemyIfExists(bool isForce)
        {
            if (!CanCaptureEnemyDungeon && !isForce)
            {
                yield break;
            }
            foreach (var enemy in _enemies.Where(e => e.IsStatus(StatusType.Capture)).ToArray())
            {
                PlaySound(SoundEffects.EnemyTame);
                yield return SSEffect.Capture(enemy);
                TrySetTamed(enemy.Id);
                RemoveEnemy(enemy, DeathCauseType.System);
            }
        }

        public bool IsTamedEnemy(CharacterBase character)
        {
            return character is Enemy enemy && IsTamedEnemy(enemy.Id);
        }

        public bool IsTamedEnemy(int enemyMasterId)
        {
            return _achievementRecorder.IsTamed(enemyMasterId);
        }

        public void TrySetTamed(int enemyMasterId)
        {
            _achievementRecorder.SetTamed(enemyMasterId);
        }

        public void IncreaseEnemyKilledCount(int enemyMasterId)
        {
            _achievementRecorder.IncreaseKilledCount(enemyMasterId);
        }

        /// <summary>
        /// A fallen boss opens the way: the stairs show, and the replay keeps the fight.
        /// </summary>
        public void OnBossDied(EnemyMaster enemyMaster)
        {
            PlaySound(SoundEffects.EnemyBossDeath);
            _replayManager.KeepReplayDataAsBossDeath();
            _floor.ShowStairs();
        }

        public bool StepEnemyCrystalDropCountdown()
        {
            return _enemyCrystalDropCountdownManager.Step();
        }

        public bool IsPlayerBlindness => Player.IsBlindness;

        /// <summary>
        /// A status just put on the player changes what he sees.
        /// </summary>
        public IEnumerator PostPlayerStatusAdded(StatusType statusType)
        {
            UpdateSpotlight(Player.Loc);
            UpdateEnemyVisible();
            UpdateFieldTrapVisible();
            yield break;
        }

        // ---- items ----

        /// <summary>
        /// Lays an item on a cell or, when that cell holds something, on the nearest free cell around it; an
        /// item with no room anywhere near is lost.
        /// </summary>
        public bool DropItemToFloor(Loc loc, FieldItemContentModel fieldItem)
        {
            var target = FindDropLoc(loc);
            if (target == null)
            {
                fieldItem.Visible = false;
                return false;
            }
            fieldItem.Loc = target.Value;
            AddFieldItem(fieldItem);
            if (IsVisibleFromPlayer(fieldItem.Loc, Player.Loc))
            {
                fieldItem.OnDiscovered(Player.IsBlindness);
            }
            return true;
        }

        /// <summary>
        /// Drops a new item of the given master and count, such as an arrow that missed.
        /// </summary>
        public bool DropItemToFloor(int itemMasterId, int count, Loc loc)
        {
            var master = MasterGetter.FindItemMaster(itemMasterId);
            if (master == null)
            {
                return false;
            }
            var item = DungeonItemFactory.CreateWithValue(master, count, null, ItemIdentificationType.All);
            return DropItemToFloor(loc, FieldItemFactory.CreateWithDiscovered(item, loc, Player.IsBlindness));
        }

        Loc? FindDropLoc(Loc loc)
        {
            for (var radius = 0; radius <= 2; radius++)
            {
                for (var dr = -radius; dr <= radius; dr++)
                {
                    for (var dc = -radius; dc <= radius; dc++)
                    {
                        if (Math.Max(Math.Abs(dr), Math.Abs(dc)) != radius)
                        {
                            continue;
                        }
                        var candidate = new Loc(loc.Row + dr, loc.Col + dc);
                        if (CanPlaceItem(candidate))
                        {
                            return candidate;
                        }
                    }
                }
            }
            return null;
        }

        public void AddFieldItem(FieldItemContentModel fieldItem)
        {
            if (_fieldItems.Contains(fieldItem))
            {
                return;
            }
            _fieldItems.Add(fieldItem);
            CreateFieldItemView(fieldItem);
        }

        public void RemoveFieldItem(FieldItemContentModel fieldItem)
        {
            if (_fieldItems.Remove(fieldItem))
            {
                DestroyFieldItemView(fieldItem);
            }
        }

        public void ClearFieldItems()
        {
            foreach (var fieldItem in _fieldItems.ToArray())
            {
                RemoveFieldItem(fieldItem);
            }
        }

        public FieldItemContentModel FindFieldItem(Loc loc)
        {
            return _fieldItems.FirstOrDefault(e => e.Loc == loc);
        }

        /// <summary>
        /// Puts an item into the player's bag; false when the bag is full. An item gained counts for the
        /// gallery.
        /// </summary>
        public bool AddPlayerItem(DungeonItem item)
        {
            if (!Player.AddItem(item))
            {
                return false;
            }
            _achievementRecorder.AcquiredItem(item.Master.Id);
            return true;
        }

        /// <summary>
        /// An item from the enemy's drop table by its weights, or null.
        /// </summary>
        public DungeonItem ChooseDropItemOrNull(EnemyMaster enemyMaster)
        {
            var drops = MasterGetter.CollectEnemyDropItemMasters(enemyMaster.Id)
                .Where(e => !_dungeon.IsExcludeDungeonEscapeItemInEnemyDrop || !MasterGetter.FindItemMaster(e.ItemId).HasDungeonEscapeSkill)
                .ToArray();
            if (drops.Length == 0)
            {
                return null;
            }
            var index = GameUtils.ChooseWithProbability(drops.Select(e => e.Probability).ToArray(), Random);
            var master = MasterGetter.FindItemMaster(drops[index].ItemId);
            return master == null ? null : _dungeon.CreateItem(master, Random, DungeonItemIdentificationFlags);
        }

        /// <summary>
        /// One of the current floors' items of the category, other than those excluded, or null.
        /// </summary>
        public ItemMaster RandomChooseCurrentDungeonDropItemOrNull(ItemCategoryType category, Func<ItemMaster, bool> exclude)
        {
            var candidates = MasterGetter.CollectItemMasters(new[] { _dungeon.FloorId })
                .Where(e => e.Type == category && !exclude(e))
                .ToArray();
            return candidates.Length == 0 ? null : candidates.Choose(Random);
        }

        /// <summary>
        /// A fallen enemy leaves its crystal by the enemy's chance, or surely when promised.
        /// </summary>
        public bool DropCrystalFromProbability(EnemyMaster enemyMaster, Loc loc, bool promised)
        {
            var crystal = enemyMaster.DropCrystal?.ItemMaster;
            if (crystal == null || !(promised || IsFirePermyriad(enemyMaster.DropCrystal.Probability)))
            {
                return false;
            }
            var item = _dungeon.CreateItem(crystal, Random, DungeonItemIdentificationFlags);
            if (DropItemToFloor(loc, FieldItemFactory.CreateWithDiscovered(item, loc, Player.IsBlindness)))
            {
                _achievementRecorder.IncreaseCrystalCroppedCount(enemyMaster.Id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A fallen enemy leaves an item from its table, by the table's chances with the bonus added, or surely
        /// when promised.
        /// </summary>
        public bool DropItemFromProbability(EnemyMaster enemyMaster, Loc loc, int bonus, bool promised)
        {
            var chance = MasterGetter.CollectEnemyDropItemMasters(enemyMaster.Id).Sum(e => e.Probability) + bonus;
            if (!(promised || IsFirePermyriad(chance)))
            {
                return false;
            }
            var item = ChooseDropItemOrNull(enemyMaster);
            if (item == null)
            {
                return false;
            }
            return DropItemToFloor(loc, FieldItemFactory.CreateWithDiscovered(item, loc, Player.IsBlindness));
        }

        // ---- traps and tips ----

        public FieldTrap FindFieldTrap(Loc loc)
        {
            return _fieldTraps.FirstOrDefault(e => e.Loc == loc);
        }

        public void AddFieldTrap(FieldTrap fieldTrap)
        {
            _fieldTraps.Add(fieldTrap);
        }

        public void RemoveFieldTrap(FieldTrap fieldTrap)
        {
            if (_fieldTraps.Remove(fieldTrap))
            {
                fieldTrap.Dispose();
            }
        }

        /// <summary>
        /// A trap the player set off stays found.
        /// </summary>
        public void OnPlayerTrapFired(FieldTrap fieldTrap)
        {
            UpdateFieldTrapVisible();
        }

        public FieldTips FindFieldTips(Loc loc)
        {
            return _fieldTips.FirstOrDefault(e => e.Loc == loc);
        }

        public void RemoveFieldTips(FieldTips fieldTips)
        {
            _fieldTips.Remove(fieldTips);
        }
    }
}
