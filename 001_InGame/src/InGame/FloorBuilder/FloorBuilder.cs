/*
 * Builds one dungeon floor: a map with either a random or a fixed layout, the player's start cell,
 * and the enemies, field items, traps and tips on it, all returned as a FloorBuildResult. Build
 * sends floors numbered zero or below to DebugFloorCreator and all others to BuildInternal, which
 * either hands off to BuildFixed or makes a random map, may carve an enemy house, and then calls
 * Place for the rest. Place is the shared step: it draws enemy, item and trap ids, filters
 * candidate cells, and feeds PlaceEnemies, PlaceItems and PlaceTraps. Items and traps draw from
 * one shuffled cell array, and traps skip cells that already hold items. Map shapes come from the
 * dungeon's floor seed, so Restore can rebuild the same map, while placement uses sys.Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneLio.Randoms;
using BrateVo.DotRike;

namespace InGame.FloorBuilder
{
    /// <summary>
    /// 1フロアの要素を生成して1つのフロアを作るクラス
    /// </summary>
    public class FloorBuilder
    {
        private readonly Dungeon _dungeon;
        private readonly PopupEnemyManager _popupEnemyManager;
        private readonly MasterGetter _masterGetter;
        private readonly FloorItemCreator _itemCreator;
        private readonly FloorTrapCreator _trapCreator;
        private readonly FloorTipsCreator _tipsCreator;
        /// <summary>
        /// Assigned only when the floor number is positive and left null otherwise, so code that
        /// reads it must not run for debug floors; Build checks this first and Restore asserts it.
        /// </summary>
        private readonly FloorSetting _setting;

        public FloorBuilder(Dungeon dungeon, PopupEnemyManager popupEnemyManager, MasterGetter safeMasterGetter,
            RandomBase random)
        {
            _dungeon = dungeon;
            _popupEnemyManager = popupEnemyManager;
            _masterGetter = safeMasterGetter;
            _itemCreator = new FloorItemCreator(_masterGetter, dungeon);
            _trapCreator = new FloorTrapCreator(_masterGetter);
            _tipsCreator = new FloorTipsCreator(_masterGetter);

            if (dungeon.FloorNumber > 0)
            {
                _setting = new FloorSetting(_masterGetter.GetFloorSettingMasterOrDefault(dungeon.FloorId));
            }
        }

        /// <summary>
        /// 呪いを確率でフィールドアイテムに付与する
        /// </summary>
        /// <param name="fieldItem">フィールドアイテム</param>
        /// <param name="random">確率判定に使用するRandom</param>
        /// <returns>呪いを付与できたらtrue、それ以外はfalse</returns>
        private bool CurseFieldItemWithProbability(FieldItemContentModel fieldItem, RandomBase random)
        {
            // 呪いを付与しない能力がある場合は何もしない
            if (fieldItem.Item.HasAbility(AbilityType.DontSetItemCurse))
            {
                return false;
            }

            // 確率で呪いを付与
            if (Utils.IsFirePermyriad(_dungeon.CurseProbability(fieldItem.Item.Type), random))
            {
                fieldItem.Curse();

                return true;
            }

            // 呪いが付与できなければfalse
            return false;
        }

        /// <summary>
        /// <see cref="FloorBuilder"/>を使って<see cref="Floor"/>を生成する
        /// </summary>
        /// <returns><see cref="Floor"/></returns>
        public FloorBuildResult Build(MainSystem sys)
        {
            // Besides picking the debug builder, this keeps BuildInternal from reading _setting,
            // which is null for these floors.
            if ( _dungeon.FloorNumber <= 0 )
            {
                return DebugFloorCreator.CreateFloor(_dungeon.FloorNumber, sys.Player, default(int?), sys);
            }
            
            return BuildInternal(_dungeon, sys);
        }

        /// <summary>
        /// マップの再生成を行う
        /// </summary>
        public Floor Restore(int[] minimapInterruptionData, MainSystem sys)
        {
            // Rebuilds only the map, with no enemies, items or traps. The fixed branch uses
            // FloorGenerationRandomSeed as is and the random branch adds FloorNumber, matching
            // BuildFixed and BuildInternal. Changing one side of either pair alone would make a
            // restored map differ from the one that was played.
            Assert.IsTrue(_dungeon.FloorNumber > 0);

            if (_setting.IsFixedFloor)
            {
                var reader = new FixedFloorReader(_setting.FixedFloorMaster);
                var (map, _) = CreateFixedMap(reader, _dungeon.FloorGenerationRandomSeed);
                return new Floor(new MapModel(map, _setting.IsSpotlight, _setting.MapChipId, _dungeon.IsBottomFloor, minimapInterruptionData));
            }
            else
            {
                return new Floor(new MapModel(CreateRandomMap(_dungeon.FloorGenerationRandomSeed + _dungeon.FloorNumber), _setting.IsSpotlight, _setting.MapChipId, _dungeon.IsBottomFloor, minimapInterruptionData));
            }
        }

        /// <summary>
        /// Makes up to 200 tries that pick a random room and a random cell in it, rejecting the
        /// stairs cell. On floor 1 or the bottom floor with more than one room, it also rejects the
        /// stairs' room. If every try fails, it scans the rooms in order and takes the first cell
        /// that is not the stairs, a wall or water.
        /// </summary>
        private Loc RandomPlayerPlaceLoc(int floorNumber, MapModel map, bool isBottomFloor, RandomBase random)
        {
            var roomCount = map.Rooms.Length;
            
            // 最大200試行で条件に合う部屋を見つける
            for (var i = 0 ; i < 200 ; ++i)
            {
                var room = map.Rooms.Choose(random);
                var loc = room.RandomRoomCellLoc(random);
                
                // 次の階段と同じ位置にはしない
                if (loc == map.StairsLoc)
                {
                    continue;
                }

                // 1F、下層以外は常にプレイヤーの位置はランダム
                // 1F、下層でも部屋数が2部屋以上なら、プレイヤーの位置はランダム
                if ((floorNumber == 1 || isBottomFloor) && roomCount > 1)
                {
                    var isSameRoom = map.IsSameRoom(loc, map.StairsLoc);
                    
                    // 次の階段と同じ部屋にはしない
                    if (isSameRoom)
                    {
                        continue;
                    }
                }

                return loc;
            }

            // 条件に合う場所が見つからない場合、全てのセルから壁・水辺・階段ではない場所を探し、見つかったらそれを返す
            foreach (var room in map.Rooms)
            {
                foreach (var loc in room.Range())
                {
                    if (loc == map.StairsLoc)
                    {
                        continue;
                    }

                    if (map.IsWallCell(loc) || map.IsWaterCell(loc))
                    {
                        continue;
                    }
                    
                    return loc;
                }
            }
            
            
            // Reached only when no room has a usable cell; after the assertion the default Loc is
            // returned.
            Assert.Fail("プレイヤーを配置できません");
            return default(Loc);
        }

        /// <summary>
        /// One seed drives both the System.Random used for the room count and layout and the
        /// XorshiftRandom given to MapBuilder with the water rate, so equal seeds give equal maps.
        /// The room count is drawn from rand before generation starts, so reordering these calls
        /// would change the maps for existing seeds.
        /// </summary>
        private MapData CreateRandomMap(int seed)
        {
            Func<Random, MapGenerator.RandomMapParams> makeParams = rand => new MapGenerator.RandomMapParams
            {
                Scale = new MapGenerator.Size(_setting.FloorColSize, _setting.FloorRowSize),
                NumberOfRooms = _setting.RandomFloorRoomCount(rand),
                DiggingRate = _setting.DiggingRate,
            };
            var rand = new Random(seed);

            var mapGen = new MapGenerator.RandomMapGenerator();
            var chipBoard = mapGen.GenerateRandomMap(makeParams(rand), rand);

            var maxWidth = 5;
            var maxHeight = 4;
            // The generated board is trimmed of its outer margin and then padded again with
            // margins of 5 and 4 before MapBuilder turns it into map data.
            return MapBuilder.Build(chipBoard.TrimMargin().Item1.WithMargin(maxWidth, maxHeight), null, _setting.WaterRate, new XorshiftRandom((uint) seed));
        }

        /// <summary>
        /// Builds the fixed layout with an XorshiftRandom on the seed. The returned player cell
        /// comes from the layout and may be null; in that case the caller picks one at random.
        /// </summary>
        private Tuple<MapData, Loc?> CreateFixedMap(FixedFloorReader fixedFloorReader, int seed)
        {
            var fixedMapData = fixedFloorReader.ReadMapData();
            var random = new XorshiftRandom((uint)seed);
            var map = MapBuilder.BuildFixed(fixedMapData.Map, fixedMapData.StairsLoc, random);
            return Tuple.Create<MapData, Loc?>(map, fixedMapData.PlayerLoc);
        }

        /// <summary>
        /// Draws itemCount item ids from the floor's item masters, weighted by each master's
        /// Probability. If nothing is eligible it returns an empty array, so the sampler is never
        /// given an empty weight list.
        /// </summary>
        private int[] PickUpItemMasterIds(int itemCount, int floorId, RandomBase random)
        {
            BrateVo.DotRike.FloorItemMaster[] floorItemMasters =
                _masterGetter.CollectFloorItemMasters(floorId, _dungeon.IsExcludeDungeonEscapeItemInFloorPlacement);
            
            // 識別していない薬剤が落ちてしまうとなにかと不便なので除外する(未識別は店で手に入るものだけにしたい)
            if (!_dungeon.ItemIdentificationFlags.IsIdentified(ItemCategoryType.Potion))
            {
                // While potions are unidentified, half potions and re-roll potions are taken out
                // of the pool; other potions and all non-potions stay.
                floorItemMasters = floorItemMasters.Where(m =>
                {
                    return m.ItemMaster.Type != ItemCategoryType.Potion ||
                           (m.ItemMaster.SkillId != SkillType.HalfPotion &&
                            m.ItemMaster.SkillId != SkillType.ReRollPotion);
                }).ToArray();
            }

            if (floorItemMasters.Length == 0)
            {
                return Stubs.Empty<int>();
            }

            // SampleWithProbability returns indices into the weight array, and each index is
            // mapped back to the master at that position.
            var pickedUpIndices = Utils.SampleWithProbability(itemCount, floorItemMasters.Select(e => e.Probability).ToArray(), random);
            return pickedUpIndices.Select(e => floorItemMasters[e].ItemId).ToArray();
        }

        /// <summary>
        /// フロアの罠を生成します
        /// </summary>
        /// <param name="trapCount">生成する罠の数</param>
        /// <param name="floorId">フロアID</param>
        /// <param name="random">乱数生成機</param>
        /// <returns>FieldTrapコンテンツのクラスの配列</returns>
        public int[] PickUpTrapMasterIds(int trapCount, int floorId, RandomBase random)
        {
            // Uses the same weighted draw as items, with no filtering; an empty master list gives
            // an empty array.
            var floorTrapMasters = _masterGetter.CollectFloorTrapMasters(floorId);

            if (floorTrapMasters.Any() is false)
            {
                return Stubs.Empty<int>();
            }

            var pickedUpIndices = Utils.SampleWithProbability(trapCount, floorTrapMasters.Select(e => e.Probability).ToArray(), random);
            return pickedUpIndices.Select(e => floorTrapMasters[e].TrapId).ToArray();
        }

        private int[] PickUpEnemyIds(int n, RandomBase random)
        {
            return _popupEnemyManager.PickUpPopupEnemyIds(n, random);
        }

        /// <summary>
        /// Pairs locs[i] with enemyIds[i], so ids past locs.Length are never used. Ids with no
        /// master are skipped. Enemies whose skill is PrearrangedPopup are not created here; their
        /// ids are returned instead, and Place passes them on as mimic ids for PlaceItems.
        /// </summary>
        private Tuple<Enemy[], int[]> PlaceEnemies(Loc[] locs, int[] enemyIds)
        {
            Assert.IsTrue(locs.Length <= enemyIds.Length);

            var enemies = new List<Enemy>();
            var prearrangedEnemyIds = new List<int>();
            for (var i = 0 ; i < locs.Length ; ++i)
            {
                var enemyMaster =  _masterGetter.FindEnemyMaster(enemyIds[i]);
                if (enemyMaster == null)
                {
                    continue;
                }

                // 事前に配置するフラグ付きのモンスター
                if (enemyMaster.SkillId == SkillType.PrearrangedPopup)
                {
                    prearrangedEnemyIds.Add(enemyIds[i]);
                }
                else
                {
                    var enemy = EnemyFactory.Create(enemyMaster, locs[i], _masterGetter.DungeonSettingMaster);
                    enemies.Add(enemy);
                }
            }
            return Tuple.Create(enemies.ToArray(), prearrangedEnemyIds.ToArray());
        }

        /// <summary>
        /// Each index i over locs falls into one of three ranges in a row: regular item ids, then
        /// prearranged item ids, then mimics. With 3 regular, 1 prearranged and 2 mimics, i 0–2 are
        /// regular, i 3 is prearranged, and i 4 and 5 become mimics with mimicEnemyIds[0] and [1].
        /// Only regular items can be cursed. Nulls are dropped at the end.
        /// </summary>
        private FieldItemContentModel[] PlaceItems(Loc[] locs, int[] itemIds, int[] prearrangedItemIds,
            int[] mimicEnemyIds, RandomBase random)
        {
            Assert.IsTrue(locs.Length <= itemIds.Length + prearrangedItemIds.Length + mimicEnemyIds.Length);
            
            Func<int, int> idOf = (int index) =>
            {
                if (index < itemIds.Length)
                {
                    return itemIds[index];
                }

                if (index < itemIds.Length + prearrangedItemIds.Length)
                {
                    return prearrangedItemIds[index - itemIds.Length];
                }

                // ミミックの配置位置はプレースホルダとして設定しておく。
                // 実際にループ内で見ているのは、使われないアイテムの長さのみ。
                return _masterGetter.RandomChooseItemMasterForMimic(random).Id;
            };
            
            var fieldItems = new List<FieldItemContentModel>();
            for (var i = 0 ; i < locs.Length ; ++i)
            {
                var itemId = idOf(i);
                var itemMaster = _masterGetter.FindItemMaster(itemId);
                // An id with no master leaves that cell empty instead of shifting later ids onto
                // it.
                if (itemMaster == null)
                {
                    continue;
                }
                
                if (i < itemIds.Length )
                {
                    var fieldItem = _itemCreator.CreateOrNull(itemId, locs[i], random);
                    if (fieldItem != null)
                    {
                        // Whether the curse was applied does not matter here; the item is kept
                        // either way.
                        CurseFieldItemWithProbability(fieldItem, random);
                        
                        fieldItems.Add(fieldItem);
                    }
                }
                else if (i < itemIds.Length + prearrangedItemIds.Length)
                {
                    fieldItems.Add(_itemCreator.CreateOrNull(itemId, locs[i], random));
                }
                else
                {
                    var enemyId = mimicEnemyIds[i - itemIds.Length - prearrangedItemIds.Length];
                    fieldItems.Add(_itemCreator.CreateMimicOrNull(itemId, enemyId, locs[i], random));
                }
            }
            return fieldItems.CollectNotNull();
        }

        private FieldTrap[] PlaceTraps(Loc[] locs, int[] trapIds)
        {
            Assert.IsTrue (locs.Length <= trapIds.Length);

            // Pairs each trap id with a location and drops any result the trap creator returns as
            // null.
            return trapIds.ZipEx(locs, (id, loc) => _trapCreator.CreateOrNull(id, loc)).CollectNotNull();
        }

        /// <summary>
        /// Enemy ids are the popup draw plus the setting's prearranged enemies. Enemy cells are
        /// filtered and capped at that many ids. objectCandidateLocs is then shuffled in place,
        /// which also changes the caller's array. Items and mimics take non-stairs cells from it,
        /// and traps take the next cells that hold no item and are neither inner entrances nor the
        /// stairs.
        /// </summary>
        private FloorPlaceInfo Place(int enemyCount, int itemCount, int trapCount, bool isEnemyHouse,
            Loc[] enemyCandidateLocs, Loc[] objectCandidateLocs, Loc playerLoc, MapModel map, MainSystem sys)
        {
            var random = sys.Random;
            var enemyIds = PickUpEnemyIds(enemyCount, random)
                .Concat(_setting.DrawPrearrangedEnemyIds(random)).ToArray();

            // 配置の必要がない敵も配置候補からは除外しない。
            // 彼らはプレイヤーが一定以上離れると消えてしまうので、それに備える。

            Func<Loc[], Loc[]> excludeProhibitedLocs = xs =>
            {
                // 敵だけある部屋をランダムに配置する場合はプレイヤーと入り口は考慮しない
                if (isEnemyHouse)
                {
                    // In an enemy house only the player's cell is excluded; entrances may hold
                    // enemies.
                    return xs.Where(e => e != playerLoc).Take(enemyIds.Length).ToArray();
                }

                var result = new List<Loc>();
                // 1F だけは、邪魔にならないように同じ部屋にPOPUPを配置できないように制限をかける
                var isSameRoomPopup = 0;
                foreach (var x in xs)
                {
                    // プレイヤーと入口の位置には配置しない
                    if (x == playerLoc || map.IsInnerEntrance(x))
                    {
                        continue;
                    }

                    // 同じ部屋複数配置しない
                    if ( _dungeon.FloorNumber == 1 && map.IsSameRoom(x, playerLoc))
                    {
                        if (isSameRoomPopup > 0)
                        {
                            continue;
                        }
                        isSameRoomPopup++;
                    }

                    result.Add(x);
                    if (result.Count >= enemyIds.Length)
                    {
                        break;
                    }
                }

                return result.Take(enemyIds.Length).ToArray();
            };

            // The filter caps the cells at enemyIds.Length, which keeps PlaceEnemies' assertion
            // true. Prearranged enemies get no cell here; they appear later among the items as
            // mimics.
            var (placedEnemies, prearrangedEnemyIds) = PlaceEnemies(excludeProhibitedLocs(enemyCandidateLocs), enemyIds);

            // 配置可能なセルをシャッフルする
            objectCandidateLocs.Shuffle(random);

            // アイテム二種類、敵の予定配置場所の分を合わせて階段の場所を除く数の配置場所を確保する
            var itemIds = PickUpItemMasterIds(itemCount, _dungeon.FloorId, random);
            var prearrangedItemIds = _setting.PrearrangedItemMasterIds(_dungeon.IsExcludeDungeonEscapeItemInFloorPlacement);
            // Takes one cell for each regular item, prearranged item and mimic, or fewer if cells
            // run out; PlaceItems only asserts that there are no more cells than slots.
            var objectLocs = objectCandidateLocs.Where(e => e != map.StairsLoc).Take(itemIds.Length + prearrangedItemIds.Length + prearrangedEnemyIds.Length).ToArray();
            var placedFieldItems = PlaceItems(objectLocs, itemIds, prearrangedItemIds, prearrangedEnemyIds, random);

            var trapIds = PickUpTrapMasterIds(trapCount, _dungeon.FloorId, random);

            // 配置済み位置のセットを作る
            var itemLocSet = new HashSet<Loc>(placedFieldItems.Select(e => e.Loc));

            // フィールドオブジェクトを配置した場所に罠を設置しないようにする
            var trapLocs = objectCandidateLocs
                .Where(e => !itemLocSet.Contains(e) && !map.IsInnerEntrance(e) && e != map.StairsLoc)
                .Take(trapIds.Count())
                .ToArray();

            var placedFieldTraps = PlaceTraps(trapLocs, trapIds);

            return new FloorPlaceInfo(placedEnemies, placedFieldItems, placedFieldTraps);
        }

        /// <summary>
        /// Rolls EnemyHouseProbability, draws the enemy count, and picks a room large enough for
        /// it, excluding the player's room on floor 1. If no room fits, any room without the player
        /// is allowed. The chosen room is marked as an enemy house, and the candidates inside it
        /// receive all of its enemies, items and traps. Candidates outside it are returned as
        /// OtherLocs.
        /// </summary>
        private EnemyHouseInfo PlaceEnemyHouseIfNeeded(Loc[] candidateLocs, Loc playerLoc, MapModel map, MainSystem sys)
        {
            if (!Utils.IsFire(_setting.EnemyHouseProbability, sys.Random))
            {
                return null;
            }

            // 作る候補の部屋を選ぶ
            var enemyCount = _setting.RandomEnemyHouseEnemyCount(sys.Random);
            Func<Room, int, bool> isFittingRoom =
                (rm, enemyCnt) => _dungeon.FloorNumber != 1 || !rm.IsInside(playerLoc) ? rm.RoomCellLocs.Count >= enemyCnt : false;

            var rooms = map.Rooms.Where(e => isFittingRoom(e, enemyCount)).ToArray();
            if (rooms.Length == 0)
            {
                rooms = map.Rooms.OrderByDescending(e => e.RoomCellLocs.Count).Where(e => !e.IsInside(playerLoc)).ToArray();
            }
            if (rooms.Length == 0)
            {
                return null;
            }
            var enemyHouseRoom = rooms.Choose(sys.Random);
            // If the pick holds the player, one more random pick is made, and that second pick is
            // used without a further check.
            if (enemyHouseRoom.IsInside(playerLoc))
            {
                enemyHouseRoom = rooms.Choose(sys.Random);
            }
            enemyHouseRoom.IsEnemyHouse = true;

            // 候補の座標の部屋に属しているものを優先的に配置する
            var t = candidateLocs.Partition(e => enemyHouseRoom.IsInside(e));
            var enemyCandidateLocs = t.Item1;
            var objectCandidateLocs = t.Item2;
            enemyCandidateLocs.Shuffle(sys.Random);

            var itemCount = _setting.RandomEnemyHouseItemCount(sys.Random);
            var trapCount = _setting.RandomEnemyHouseTrapCount(sys.Random);
            // The in-house cells serve as both enemy and object candidates, and isEnemyHouse makes
            // the enemy filter ignore entrances.
            var placeInfo = Place(enemyCount, itemCount, trapCount, true, enemyCandidateLocs, enemyCandidateLocs, playerLoc, map,
                sys);
            return new EnemyHouseInfo(enemyHouseRoom, placeInfo.PlacedEnemies, placeInfo.PlacedFieldItems,
                placeInfo.PlacedFieldTraps, objectCandidateLocs);
        }

        /// <summary>
        /// The player cell comes from the layout if it has one, and otherwise from
        /// RandomPlayerPlaceLoc. When the layout lists enemies, items or traps, exactly those are
        /// created and that category's random count is set to 0, so Place adds none of it. Tips
        /// come only from the layout.
        /// </summary>
        private FloorBuildResult BuildFixed(Dungeon dungeon, FixedFloorMaster fixedFloorMaster, MainSystem sys)
        {
            var fixedFloorReader = new FixedFloorReader(fixedFloorMaster);
            var (map, fixedPlayerLoc) = CreateFixedMap(fixedFloorReader, dungeon.FloorGenerationRandomSeed);
            var mapModel = new MapModel(map, _setting.IsSpotlight, _setting.MapChipId, _dungeon.IsBottomFloor);

            var playerLoc = fixedPlayerLoc ?? RandomPlayerPlaceLoc(dungeon.FloorNumber, mapModel, _dungeon.IsBottomFloor, sys.Random);

            var floor = new Floor(mapModel);

            var enemies = new List<Enemy>();
            var fieldItems = new List<FieldItemContentModel>();
            var fieldTraps = new List<FieldTrap>();
            var fieldTipsArray = new List<FieldTips>();
            var enemyCount = _setting.RandomEnemyCount(sys.Random);
            var itemCount = _setting.RandomItemCount(sys.Random);
            var trapCount = _setting.RandomTrapCount(sys.Random);

            // 敵
            var fixedEnemyDataArray = fixedFloorReader.ReadEnemyDataArray();
            if (fixedEnemyDataArray != null)
            {
                // Any non-null array, even an empty one, turns off random enemies for this floor.
                enemyCount = 0;
                foreach (var enemyData in fixedEnemyDataArray)
                {
                    var enemyMaster = _masterGetter.FindEnemyMaster(enemyData.EnemyId);
                    if (enemyMaster != null)
                    {
                        var enemy = EnemyFactory.Create(enemyMaster, enemyData.Loc, _masterGetter.DungeonSettingMaster);
                        enemies.Add(enemy);
                    }
                }
            }

            // アイテム
            var fixedItemDataArray = fixedFloorReader.ReadItemDataArray();
            if (fixedItemDataArray != null)
            {
                itemCount = 0;
                fieldItems.AddRange(fixedItemDataArray.Select(e => _itemCreator.CreateOrNull(e.ItemId, e.Loc, sys.Random))
                    .CollectNotNull());
            }

            // トラップ
            var fixedTrapDataArray = fixedFloorReader.ReadTrapDataArray();
            if (fixedTrapDataArray != null)
            {
                trapCount = 0;
                fieldTraps.AddRange(fixedTrapDataArray.Select(e => _trapCreator.CreateOrNull(e.TrapId, e.Loc)).CollectNotNull());
            }

            // Tips
            var fixedTipsDataArray = fixedFloorReader.ReadTipsDataArray();
            if (fixedTipsDataArray != null)
            {
                fieldTipsArray.AddRange(fixedTipsDataArray.Select(e => _tipsCreator.CreateOrNull(e.TipsId, e.Loc)).CollectNotNull());
            }

            var allRoomLocs = floor.CollectRoomCellLocs();

            // 配置可能な候補をフィールドオブジェクトやトラップを配置する場所を除いて用意しておく
            var allObjectCandidateLocs = allRoomLocs.ExceptWith(
                fieldItems.Select(e => e.Loc), fieldTraps.Select(e => e.Loc));
            allRoomLocs.Shuffle(sys.Random);
            allObjectCandidateLocs.Shuffle(sys.Random);
            // Uses each enemy's Locs, since one enemy may cover several cells.
            var enemyCandidateLocs = allRoomLocs.Except(enemies.SelectMany(e => e.Locs)).ToArray();

            var placeInfo = Place(enemyCount, itemCount, trapCount, false, enemyCandidateLocs, allObjectCandidateLocs,
                playerLoc, mapModel, sys);

            enemies.AddRange(placeInfo.PlacedEnemies);
            fieldItems.AddRange(placeInfo.PlacedFieldItems);
            fieldTraps.AddRange(placeInfo.PlacedFieldTraps);
            return new FloorBuildResult(floor, playerLoc, enemies.ToArray(), fieldItems.ToArray(), fieldTraps.ToArray(),
                fieldTipsArray.ToArray());
        }

        /// <summary>
        /// Random floors are seeded with FloorGenerationRandomSeed plus FloorNumber, which Restore
        /// repeats. The enemy house is placed before the normal pass so that its cells can be taken
        /// out of the candidates.
        /// </summary>
        private FloorBuildResult BuildInternal(Dungeon dungeon, MainSystem sys)
        {
            if (_setting.IsFixedFloor)
            {
                return BuildFixed(dungeon, _setting.FixedFloorMaster, sys);
            }

            var map = new MapModel(CreateRandomMap(dungeon.FloorGenerationRandomSeed + dungeon.FloorNumber), _setting.IsSpotlight, _setting.MapChipId, dungeon.IsBottomFloor);
            var playerLoc = RandomPlayerPlaceLoc(dungeon.FloorNumber, map, dungeon.IsBottomFloor, sys.Random);

            // フロアを生成する
            var floor = new Floor(map);

            var enemies = new List<Enemy>();
            var fieldItems = new List<FieldItemContentModel>();
            var fieldTraps = new List<FieldTrap>();

            // 出入口の廊下以外に配置の候補の座標リスト作成
            var roomCellLocs = floor.CollectRoomCellLocs();

            // 敵屋敷生成
            var enemyHouseInfo = PlaceEnemyHouseIfNeeded(roomCellLocs, playerLoc, map, sys);
            if (enemyHouseInfo != null)
            {
                enemies.AddRange(enemyHouseInfo.PlacedEnemies);
                fieldItems.AddRange(enemyHouseInfo.PlacedFieldItems);
                fieldTraps.AddRange(enemyHouseInfo.PlacedFieldTraps);

                // 敵屋敷を作ったらそこは配置の候補から外す
                roomCellLocs = enemyHouseInfo.OtherLocs;
            }

            // ここからは通常の通路に配置する通常のモンスター、アイテム、罠

            var enemyCount = _setting.RandomEnemyCount(sys.Random);
            var itemCount = _setting.RandomItemCount(sys.Random);
            var trapCount = _setting.RandomTrapCount(sys.Random);

            roomCellLocs.Shuffle(sys.Random);

            // Enemies and objects share one array. Place shuffles it again in place after choosing
            // enemy cells, so items and traps are drawn in a different order than enemies.
            var enemyCandidateLocs = roomCellLocs; // 今は敵屋敷入口あたりにも敵を配置する。そこはきちんとプレイヤーを配置可能かどうかを判定するようになっているから、問題ない。
            var objectCandidateLocs = roomCellLocs;
            var placeInfo = Place(enemyCount, itemCount, trapCount, false, enemyCandidateLocs, objectCandidateLocs, playerLoc, map, sys);

            enemies.AddRange(placeInfo.PlacedEnemies);
            fieldItems.AddRange(placeInfo.PlacedFieldItems);
            fieldTraps.AddRange(placeInfo.PlacedFieldTraps);

            return new FloorBuildResult(floor, playerLoc, enemies.ToArray(), fieldItems.ToArray(), fieldTraps.ToArray(), Enumerable.Empty<FieldTips>().ToArray());
        }

        private FieldTrap CreateTrapOrNull(int id, Loc loc)
        {
            // Delegates directly to _trapCreator with no added checks.
            return _trapCreator.CreateOrNull(id, loc);
        }
    }
}
