/*
 * Builds fixed debug and tutorial floors from hand-written text maps instead of generated
 * dungeons. CreateFloor first copies the master tables, random source and identification flags
 * from the MainSystem into static fields. It then picks a layout method by floor number, and that
 * method uses the Create helpers, which read those fields, to place items, traps, enemies and
 * NPCs. CreateMap turns the layout's text into a char grid padded with '#' on every side, and
 * MapBuilder turns that grid into the floor returned in a FloorBuildResult. Because the helpers
 * depend on the static fields, nothing here may run before CreateFloor has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using WelneLio.Randoms;

namespace InGame
{
    public static partial class DebugFloorCreator
    {
        /// <summary>
        /// Rows of '#' padding added above and below the text map by CreateMap, and the row offset
        /// added to every placed object by OffsetLoc.
        /// </summary>
        const int MarginRow = 7;
        /// <summary>
        /// Columns of '#' padding added left and right of the text map, and the column offset added
        /// to every placed object.
        /// </summary>
        const int MarginCol = 5;

        // debugFloorパターン用に保ってくのしんどい
        private static IEnumerable<ItemMaster> _itemMasters;
        /// <summary>
        /// These static fields are overwritten on each CreateFloor call and read by the Create
        /// helpers, so every layout method depends on CreateFloor having set them first.
        /// </summary>
        private static IEnumerable<TrapMaster> _trapMasters;
        private static IEnumerable<EnemyMaster> _enemyMasters;
        private static IEnumerable<GalleryMaster> _galleryMasters;
        private static GameSettingMasterDungeon _settingMaster;
        private static RandomBase _random;
        /// <summary>
        /// Built by OR-ing every ItemIdentificationType value in CreateFloor and never cleared, so
        /// repeated calls leave it unchanged after the first.
        /// </summary>
        private static ItemIdentificationType _dungeonItemIdentificationFlags;

        /// <summary>
        /// Shifts a map-text coordinate into the padded grid: text row 0, column 0 becomes grid
        /// cell (7, 5).
        /// </summary>
        static Loc OffsetLoc()
        {
            return new Loc(MarginRow, MarginCol);
        }

        /// <summary>
        /// Looks up the item master by id and returns null when no master matches, which is why
        /// every layout filters its lists with Where(e =&gt; e != null). The returned item sits at
        /// loc plus the margin offset.
        /// </summary>
        static FieldItemContentModel CreateItem(int masterId, Loc loc)
        {
            var master = _itemMasters.FirstOrDefault(x => x.Id == masterId);
            if (master == null) {
                return null;
            }

            // The null second argument and the shared identification flags are passed straight to
            // DungeonItemFactory.Create.
            return new FieldItemContentModel(
                DungeonItemFactory.Create(master, null, _random, _dungeonItemIdentificationFlags), loc + OffsetLoc());
        }

        /// <summary>
        /// Same lookup-or-null contract as CreateItem, applied to trap masters; the position is
        /// shifted by the margin.
        /// </summary>
        static FieldTrap CreateTrap(int masterId, Loc loc)
        {
            var master = _trapMasters.FirstOrDefault(x => x.Id == masterId);
            if (master == null) {
                return null;
            }

            return FieldTrapFactory.Create(master, loc + OffsetLoc());
        }

        /// <summary>
        /// Same lookup-or-null contract, applied to enemy masters; the dungeon setting master is
        /// also passed to EnemyFactory.
        /// </summary>
        static Enemy CreateEnemy(int masterId, Loc loc)
        {
            var master = _enemyMasters.FirstOrDefault(x => x.Id == masterId);
            if (master == null) {
                return null;
            }

            return EnemyFactory.Create(master, loc + OffsetLoc(), _settingMaster);
        }

        /// <summary>
        /// Builds an NPC whose display name is chosen by imageId. Unlike the other helpers it never
        /// returns null, and it uses the first enemy master as a base, so First throws if the enemy
        /// master list is empty.
        /// </summary>
        static Npc CreateNpc(int imageId, Loc loc)
        {
            Func<int, string> imageNameFunc = (int id) => {
                switch (id) {
                    case 0:
                        return "妖精(赤)";
                    case 1:
                        return "妖精(青)";
                    case 2:
                        return "妖精の女王";
                    case 3:
                        return "魔女";
                    // An imageId outside 0–3 gets the same name as 0, but the unchanged imageId is
                    // still passed to NpcFactory.
                    default:
                        return "妖精(赤)";
                }
            };

            var master = _enemyMasters.First();
            return NpcFactory.Create(imageId, imageNameFunc(imageId), loc + OffsetLoc(), master, _settingMaster);
        }

        /// <summary>
        /// For locations that callers pass on directly (stairs and player). Example: MakeLoc(3, 2)
        /// gives (10, 7). Pass raw Locs, not MakeLoc results, to the Create helpers, or the offset
        /// is added twice.
        /// </summary>
        static Loc MakeLoc(int row, int col)
        {
            return new Loc(row, col) + OffsetLoc();
        }

        /// <summary>
        /// Turns layout text into a padded char grid. Every cell starts as '#', and non-space
        /// characters are copied in at the margin offset, so spaces inside the text and short lines
        /// also end up as '#'.
        /// </summary>
        static char[,] CreateMap(string mapData)
        {
            // Trim drops the blank first and last lines that the verbatim strings carry, so text
            // row 0 is the first line of real map.
            var maps = mapData.Trim().SplitLines();

            var rowNum = maps.Length + MarginRow * 2;
            // The width comes from the longest line, so ragged lines are padded on the right with
            // '#'. Example: D1_4's 10 lines of 12 chars give a 24 by 22 grid.
            var colNum = maps.Select(s => s.Length).Max() + MarginCol * 2;
            var map = Utils.CreateArray2D(rowNum, colNum, '#');

            for (int row = 0; row < maps.Length; row++) {
                var r = row + MarginRow;
                for (int col = 0; col < maps[row].Length; col++) {
                    if (maps[row][col] == ' ') {
                        continue;
                    }

                    var c = col + MarginCol;
                    map[r, c] = maps[row][col];
                }
            }

            return map;
        }

        /// <summary>
        /// Holds one layout before conversion. Map is raw text, so only StairsLoc and PlayerLoc are
        /// already in grid coordinates, via MakeLoc. Items, traps and enemies were shifted inside
        /// the Create helpers.
        /// </summary>
        private class Data
        {
            public string Map { get; private set; }
            public int MapChipId { get; private set; }
            public Loc StairsLoc { get; private set; }
            public Loc PlayerLoc { get; private set; }
            public List<FieldItemContentModel> FieldItems { get; private set; }
            public List<FieldTrap> FieldTraps { get; private set; }
            public List<Enemy> Enemies { get; private set; }

            public Data(
                string map, int mapChipId, Loc stairsLoc, Loc playerLoc,
                List<FieldItemContentModel> fieldItems, List<FieldTrap> fieldTraps, List<Enemy> enemies)
            {
                Map = map;
                MapChipId = mapChipId;
                StairsLoc = stairsLoc;
                PlayerLoc = playerLoc;
                FieldItems = fieldItems;
                FieldTraps = fieldTraps;
                Enemies = enemies;
            }
        }

        /// <summary>
        /// Entry point: loads shared state, heals the player, chooses a layout by floorNumber and
        /// assembles the floor. The static fields are assigned before GetDebugFloorData runs
        /// because every layout method reads them through the Create helpers.
        /// </summary>
        public static FloorBuildResult CreateFloor(int floorNumber, Player player, int? mapChipId, MainSystem sys)
        {
            _itemMasters = sys.Masters.Items;
            _trapMasters = sys.Masters.Traps;
            _enemyMasters = sys.Masters.Enemys;
            _galleryMasters = sys.Masters.Gallerys;
            _settingMaster = sys.Masters.DungeonSettingMaster;
            _random = sys.Random;

            // 鑑定系は全て有効
            foreach (ItemIdentificationType item in Enum.GetValues(typeof(ItemIdentificationType))) {
                _dungeonItemIdentificationFlags |= item;
            }

            // UpdateHp is called with MaxHp before the layout is built.
            player.UpdateHp(player.MaxHp);

            // Selects the layout by floor number. Only the listed values get their own layout; any
            // other number, positive ones included, falls through to D1_3.
            Data GetDebugFloorData(int num) =>
                num switch {
                    -100 => GetExpeditionFloorData(mapChipId),
                    -200 => GetOpeningFloorData(),

                    -300 => GetEndingFloorData(),
                    -1 => D1_4(),
                    -2 => D1_5(),
                    -3 => D1_6(),
                    -4 => D1_7(),
                    -5 => D1_M5(),
                    -8 => D1_8(),
                    -9 => D1_9(),
                    -11 => D1_11(),
                    -12 => D1_12(),
                    _ => D1_3(),
                };
            // The stairs location is given to MapBuilder together with the padded grid, and the
            // player location goes into the result as is. Both were already offset by MakeLoc.
            var data = GetDebugFloorData(floorNumber);
            // The two true flags, the map chip id and the null are passed to the MapModel
            // constructor as shown. The floor gets an empty FieldTips array.
            return new FloorBuildResult(
                new Floor(new MapModel(
                    MapBuilder.BuildFixedFromDebugFloor(CreateMap(data.Map), data.StairsLoc, _random), true,
                    data.MapChipId, true, null)),
                data.PlayerLoc,
                data.Enemies.ToArray(),
                data.FieldItems.ToArray(),
                data.FieldTraps.ToArray(),
                Enumerable.Empty<FieldTips>().ToArray());
        }

        /// <summary>
        /// The default layout: a wide test floor with rows of items, traps along row 0, and
        /// sleeping enemies.
        /// </summary>
        static Data D1_3()
        {
            var stairs = MakeLoc(5, 0);
            var playerLoc = MakeLoc(3, 2);

            var items = new List<FieldItemContentModel>();
            items.Add(CreateItem(507, new Loc(0, 2)));
            items.Add(CreateItem(700, new Loc(3, 3)));
            items.Add(CreateItem(701, new Loc(3, 4)));
            items.Add(CreateItem(702, new Loc(3, 5)));
            items.Add(CreateItem(601, new Loc(4, 5)));
            items.Add(CreateItem(601, new Loc(5, 5)));
            items.Add(CreateItem(601, new Loc(6, 5)));
            items.Add(CreateItem(100, new Loc(1, 12)));
            items.Add(CreateItem(101, new Loc(1, 13)));
            items.Add(CreateItem(200, new Loc(1, 14)));
            items.Add(CreateItem(201, new Loc(1, 15)));
            items.Add(CreateItem(300, new Loc(1, 16)));
            items.Add(CreateItem(301, new Loc(1, 17)));
            items.Add(CreateItem(400, new Loc(1, 18)));
            items.Add(CreateItem(401, new Loc(1, 19)));
            items.Add(CreateItem(500, new Loc(2, 12)));
            items.Add(CreateItem(501, new Loc(2, 13)));
            items.Add(CreateItem(600, new Loc(2, 14)));
            items.Add(CreateItem(601, new Loc(2, 15)));
            items.Add(CreateItem(700, new Loc(2, 16)));
            items.Add(CreateItem(701, new Loc(2, 17)));
            items.Add(CreateItem(800, new Loc(2, 18)));
            items.Add(CreateItem(800, new Loc(2, 19)));
            items.Add(CreateItem(900, new Loc(2, 20)));
            items.Add(CreateItem(900, new Loc(1, 20)));
            items.Add(CreateItem(904, new Loc(3, 20)));
            items.Add(CreateItem(905, new Loc(4, 20)));
            items.Add(CreateItem(514, new Loc(1, 21)));
            // Drops entries whose master id was not found, so unknown ids just leave gaps instead
            // of null entries.
            items = items.Where(e => e != null).ToList();

            var traps = new List<FieldTrap>();
            traps.Add(CreateTrap(100, new Loc(0, 12)));
            traps.Add(CreateTrap(101, new Loc(0, 13)));
            traps.Add(CreateTrap(102, new Loc(0, 14)));
            traps.Add(CreateTrap(103, new Loc(0, 15)));
            traps.Add(CreateTrap(104, new Loc(0, 16)));
            traps.Add(CreateTrap(105, new Loc(0, 17)));
            traps.Add(CreateTrap(106, new Loc(0, 18)));
            traps.Add(CreateTrap(107, new Loc(0, 19)));
            traps.Add(CreateTrap(108, new Loc(0, 20)));
            traps.Add(CreateTrap(109, new Loc(0, 21)));
            traps.Add(CreateTrap(110, new Loc(0, 22)));
            traps.Add(CreateTrap(111, new Loc(0, 23)));
            traps = traps.Where(e => e != null).ToList();

            var enemies = new List<Enemy>();
            // Places enemy ids 1 to 18 as pairs in a grid. Rows 0 to 3 produce ids 1 to 16, and
            // row 4 produces 17 and 18 before the id check breaks out. Example: enemyRow 1 and i 1
            // give id 6 at (2, 3) and (2, 4).
            for (int enemyRow = 0; enemyRow < 5; enemyRow++) {
                for (int i = 0; i < 4; i++) {
                    int enemyId = enemyRow * 4 + i + 1;
                    // Stops row 4 after two ids, so the loops create 36 enemies; the one added
                    // after them makes 37 before null filtering.
                    if (enemyId > 18) {
                        break;
                    }

                    int r = enemyRow * 2;
                    int c = i * 3;
                    enemies.Add(CreateEnemy(enemyId, new Loc(r, c)));
                    enemies.Add(CreateEnemy(enemyId, new Loc(r, c + 1)));
                }
            }
            enemies.Add(CreateEnemy(19, new Loc(7, 5)));
            enemies = enemies.Where(e => e != null).ToList();
            // Every enemy that survived filtering is put to sleep, so the pairs stay in place
            // until woken.
            foreach (var enemy in enemies) {
                enemy.ApplyStatus(StatusType.Sleep);
            }

            var mapData = @"
................................
..........................~~~~~.
.....................~~...~...~.
.....................~~...~...~.
..........................~~~~~.
................................
...............................~
..................~.~~.........~
.................~.~~~.....~~~~~
";
            // Map chip 3 is used for this layout.
            return new Data(mapData, 3, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_4()
        {
            // チュートリアルで使用。左上がエリア1。

            // 敵が生成されない位置と重ならないようにする
            var stairs = MakeLoc(0, 5);
            // The player at text (5, 5) stands between the item rows below and the enemies above.
            var playerLoc = MakeLoc(5, 5);

            // アイテムは真ん中に配置
            var items = new List<FieldItemContentModel>();
            // Items fill text rows 6 to 8 around column 5, right below the player position.
            items.Add(CreateItem(300, new Loc(7, 5)));
            items.Add(CreateItem(501, new Loc(7, 4)));
            items.Add(CreateItem(503, new Loc(7, 3)));
            items.Add(CreateItem(503, new Loc(7, 6)));
            items.Add(CreateItem(509, new Loc(8, 6)));
            items.Add(CreateItem(700, new Loc(8, 5)));
            items.Add(CreateItem(703, new Loc(8, 4)));
            items.Add(CreateItem(704, new Loc(8, 7)));
            items.Add(CreateItem(607, new Loc(6, 5)));
            items.Add(CreateItem(607, new Loc(6, 6)));
            items.Add(CreateItem(607, new Loc(6, 7)));
            items = items.Where(e => e != null).ToList();

            // 入り口付近
            var traps = new List<FieldTrap>();

            // 敵は目等間隔で３体
            var enemies = new List<Enemy>();
            // Three enemies sit on rows 1 and 3 between the player and the stairs at text row 0.
            enemies.Add(CreateEnemy(19, new Loc(1, 5)));
            enemies.Add(CreateEnemy(2, new Loc(3, 4)));
            enemies.Add(CreateEnemy(17, new Loc(3, 7)));
            enemies = enemies.Where(e => e != null).ToList();

            var mapData = @"
**........**
*..........*
............
............
..**....**..
..**....**..
............
............
*..........*
**........**
";
            return new Data(mapData, 3, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_5()
        {
            // チュートリアルで使用。ヒツジ戦。

            // 敵が生成されない位置と重ならないようにする
            var stairs = MakeLoc(0, 5);
            // The player starts at text row 6, so the items on rows 7 and 8 are just behind them.
            var playerLoc = MakeLoc(6, 5);

            // アイテムは入り口付近
            var items = new List<FieldItemContentModel>();
            items.Add(CreateItem(501, new Loc(7, 5)));
            items.Add(CreateItem(501, new Loc(7, 4)));
            items.Add(CreateItem(501, new Loc(7, 3)));
            items.Add(CreateItem(503, new Loc(7, 6)));
            items.Add(CreateItem(700, new Loc(8, 5)));
            items.Add(CreateItem(701, new Loc(8, 4)));
            items = items.Where(e => e != null).ToList();

            // トラップは無し
            var traps = new List<FieldTrap>();

            // 敵はヒツジ
            var enemies = new List<Enemy>();
            // The single enemy is placed at (1, 5), right below the stairs at (0, 5).
            enemies.Add(CreateEnemy(20, new Loc(1, 5)));
            enemies = enemies.Where(e => e != null).ToList();

            var mapData = @"
**.................**
*...................*
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
*...................*
**.................**
";
            return new Data(mapData, 3, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_6()
        {
            // チュートリアルで使用。妖精+妖精の女王倒す。

            // 敵が生成されない位置と重ならないようにする
            var stairs = MakeLoc(0, 5);
            // This layout has no items or traps; both lists stay empty.
            var playerLoc = MakeLoc(6, 5);

            // アイテム・トラップは無し
            var items = new List<FieldItemContentModel>();
            var traps = new List<FieldTrap>();

            // 近衛兵以外は命ぜられるまで動かない
            var enemies = new List<Enemy>();
            // NPCs take an image id rather than a master id. Ids 0 to 3 each map to their own name
            // in CreateNpc.
            enemies.Add(CreateNpc(0, new Loc(3, 5)));
            enemies.Add(CreateNpc(1, new Loc(3, 6)));
            enemies.Add(CreateNpc(2, new Loc(3, 7)));
            enemies.Add(CreateNpc(3, new Loc(3, 4)));

            // Regular enemies flank the NPC row on columns 3 and 8.
            enemies.Add(CreateEnemy(1, new Loc(2, 3)));
            enemies.Add(CreateEnemy(2, new Loc(4, 3)));
            enemies.Add(CreateEnemy(10, new Loc(2, 8)));
            enemies.Add(CreateEnemy(14, new Loc(4, 8)));
            enemies.Add(CreateEnemy(8, new Loc(6, 3)));
            enemies.Add(CreateEnemy(18, new Loc(6, 8)));

            enemies = enemies.Where(e => e != null).ToList();

            // Only non-NPC enemies get Fear, so the NPCs created above keep their default state.
            foreach (var enemy in enemies.Where(e => !(e is Npc))) {
                enemy.ApplyStatus(StatusType.Fear);
            }

            var mapData = @"
**.................**
*...................*
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
*...................*
**.................**
";
            // Map chip 0 is used here, unlike the chip 3 of the earlier tutorial layouts.
            return new Data(mapData, 0, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_7()
        {
            // チュートリアルで使用。アスタロト戦。

            // 敵が生成されない位置と重ならないようにする
            var stairs = MakeLoc(0, 5);
            var playerLoc = MakeLoc(6, 5);

            // アイテムは真ん中付近
            var items = new List<FieldItemContentModel>();
            items.Add(CreateItem(503, new Loc(4, 7)));
            items.Add(CreateItem(503, new Loc(5, 8)));
            items.Add(CreateItem(503, new Loc(5, 4)));

            // トラップは炎トラップ
            var traps = new List<FieldTrap>();
            // Two traps with the same master id sit in column 5 between the player at row 6 and
            // the enemies above.
            traps.Add(CreateTrap(104, new Loc(4, 5)));
            traps.Add(CreateTrap(104, new Loc(5, 5)));

            // 近衛兵
            var enemies = new List<Enemy>();
            // Enemy id 16 is placed three times around the center, with one enemy each of ids 1
            // and 8.
            enemies.Add(CreateEnemy(16, new Loc(4, 6)));
            enemies.Add(CreateEnemy(16, new Loc(5, 7)));
            enemies.Add(CreateEnemy(16, new Loc(3, 5)));
            enemies.Add(CreateEnemy(1, new Loc(3, 6)));
            enemies.Add(CreateEnemy(8, new Loc(6, 7)));

            enemies = enemies.Where(e => e != null).ToList();

            // 最初動かない
            foreach (var enemy in enemies.Where(e => !(e is Npc))) {
                enemy.ApplyStatus(StatusType.Fear);
            }

            // 倒した後からついていく
            enemies.Add(CreateEnemy(2, new Loc(9, 4)));

            var mapData = @"
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
";
            return new Data(mapData, 0, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_M5()
        {
            // チュートリアルで使用。妖精ボス戦。200F専用。

            // 敵が生成されない位置と重ならないようにする
            var stairs = MakeLoc(0, 5);
            // The player starts at text (6, 14), to the right of the block of enemies in the upper
            // left.
            var playerLoc = MakeLoc(6, 14);

            // アイテムは真ん中付近
            var items = new List<FieldItemContentModel> {
                CreateItem(503, new Loc(4, 7)),
                CreateItem(503, new Loc(5, 8)),
                CreateItem(503, new Loc(5, 4)),
            };

            // トラップは回復
            var traps = new List<FieldTrap> {
                CreateTrap(105, new Loc(6, 17)),
            };

            // 周り
            var enemies = new List<Enemy>();
            // The loop conditions cap placement at 16. Row 0 takes columns 0 to 9, row 1 takes
            // columns 0 to 5, and then both loops stop.
            int enemyCnt = 0;
            for (int i = 0; i < 10 && enemyCnt < 16; i++) {
                for (int j = 0; j < 10 && enemyCnt < 16; j++) {
                    // Every placed enemy uses master id 1.
                    enemies.Add(CreateEnemy(1, new Loc(i, j)));
                    enemyCnt++;
                }
            }

            enemies = enemies.Where(e => e != null).ToList();

            // 最初動かない
            foreach (var enemy in enemies.Where(e => !(e is Npc))) {
                enemy.ApplyStatus(StatusType.Fear);
            }

            var mapData = @"
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
.....................
";
            return new Data(mapData, 0, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_8()
        {
            // チュートリアルで使用。左上がエリア1。100F専用。

            // 敵が生成されない位置と重ならないようにする
            var stairs = MakeLoc(0, 5);
            // Same layout text and items as D1_4, but the player starts at text row 3 instead of
            // row 5.
            var playerLoc = MakeLoc(3, 5);

            // アイテムは真ん中に配置
            var items = new List<FieldItemContentModel>();
            items.Add(CreateItem(300, new Loc(7, 5)));
            items.Add(CreateItem(501, new Loc(7, 4)));
            items.Add(CreateItem(503, new Loc(7, 3)));
            items.Add(CreateItem(503, new Loc(7, 6)));
            items.Add(CreateItem(509, new Loc(8, 6)));
            items.Add(CreateItem(700, new Loc(8, 5)));
            items.Add(CreateItem(703, new Loc(8, 4)));
            items.Add(CreateItem(704, new Loc(8, 7)));
            items.Add(CreateItem(607, new Loc(6, 5)));
            items.Add(CreateItem(607, new Loc(6, 6)));
            items.Add(CreateItem(607, new Loc(6, 7)));
            items = items.Where(e => e != null).ToList();

            // 入り口付近
            var traps = new List<FieldTrap>();

            var enemies = new List<Enemy>();
            // Enemy 27 sits right below the stairs, with enemy 2 beside the player.
            enemies.Add(CreateEnemy(27, new Loc(1, 5)));
            enemies.Add(CreateEnemy(2, new Loc(3, 4)));
            enemies = enemies.Where(e => e != null).ToList();

            var mapData = @"
**........**
*..........*
............
............
..**....**..
..**....**..
............
............
*..........*
**........**
";
            return new Data(mapData, 3, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_9()
        {
            // A minimal layout: no items or traps, and one enemy between the player and the
            // stairs.
            var stairs = MakeLoc(0, 5);
            var playerLoc = MakeLoc(4, 5);

            var items = new List<FieldItemContentModel>();
            var traps = new List<FieldTrap>();

            var enemies = new List<Enemy>();
            enemies.Add(CreateEnemy(61, new Loc(1, 5)));
            enemies = enemies.Where(e => e != null).ToList();

            var mapData = @"
**........**
*..........*
............
............
..**....**..
..**....**..
............
............
*..........*
**........**
";
            // Map chip 1 is used here.
            return new Data(mapData, 1, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_11()
        {
            // The stairs are at text (0, 0), the top-left corner of the upper-left room.
            var stairs = MakeLoc(0, 0);
            var playerLoc = MakeLoc(3, 3);

            var items = new List<FieldItemContentModel>();
            items.Add(CreateItem(400, new Loc(4, 3)));
            // The second item is at text column 27, inside the upper-right room of the map text
            // below.
            items.Add(CreateItem(400, new Loc(3, 27)));
            items = items.Where(e => e != null).ToList();

            var traps = new List<FieldTrap>();

            var enemies = new List<Enemy>();
            // Each of the two upper rooms gets one enemy with id 76.
            enemies.Add(CreateEnemy(76, new Loc(1, 5)));
            enemies.Add(CreateEnemy(76, new Loc(3, 24)));
            enemies = enemies.Where(e => e != null).ToList();
            // 最初動かない
            foreach (var enemy in enemies) {
                enemy.ApplyStatus(StatusType.Fear);
            }

            // Spaces in this text become '#' in CreateMap, so only the '.', '~' and '+' cells
            // differ from the wall fill.
            var mapData = @"
..........         ...........
..........         ...........
..........         ...~~~~~...
..........         ......~~...
..........+++++++++......~~...
..........         ......~~...
..........         ...........
..........         ...........
    +                    +
    +                    +
    +                    +
    +                 ++++
    +                 +
    +                 +
..........         ...........
..........         ...........
..........         ...........
..........         ...........
..........+++++++++...........
..........         ...........
..........         ...........
..........         ...........
";
            return new Data(mapData, 3, stairs, playerLoc, items, traps, enemies);
        }

        static Data D1_12()
        {
            // Same stairs corner as D1_11, on a plain 8 by 10 room.
            var stairs = MakeLoc(0, 0);
            var playerLoc = MakeLoc(6, 4);

            var items = new List<FieldItemContentModel>();
            var traps = new List<FieldTrap>();

            var enemies = new List<Enemy> {
                CreateEnemy(78, new Loc(3, 3)),
                CreateEnemy(80, new Loc(3, 6)),
            };
            enemies = enemies.Where(e => e != null).ToList();
            // 最初動かない
            foreach (var enemy in enemies) {
                // Fear is skipped for bosses, so in this layout only non-boss enemies start with
                // Fear.
                if (!enemy.IsBoss) {
                    enemy.ApplyStatus(StatusType.Fear);
                }
            }

            var mapData = @"
..........
..........
..........
..........
..........
..........
..........
..........
";
            return new Data(mapData, 3, stairs, playerLoc, items, traps, enemies);
        }

        /// <summary>
        /// The only layout whose map chip comes from the caller. A null mapChipId falls back to
        /// chip 0.
        /// </summary>
        static Data GetExpeditionFloorData(int? mapChipId)
        {
            var stairs = MakeLoc(0, 5);
            // The player starts at text row 13, near the bottom of the map text, far from the
            // stairs at row 0.
            var playerLoc = MakeLoc(13, 5);

            var items = new List<FieldItemContentModel>();
            var traps = new List<FieldTrap>();
            var enemies = new List<Enemy>();

            var mapData = @"
.~~~.......
.~~........
........~~~
........~..
.......~~..
...........
    ~+
     +
     +~~~~~~
     +~~~~~~
     +    ~~
     +
   .....
   ~..~~~~~~
   ~~.~.
      ~
      ~
      ~~~~~~
";
            // The stairs at text (0, 5) sit in the top open area, while the player starts near the
            // bottom.
            return new Data(mapData, mapChipId ?? 0, stairs, playerLoc, items, traps, enemies);
        }

        static Data GetOpeningFloorData()
        {
            // オープニングで使用
            var stairs = MakeLoc(0, 0);
            // An empty 15 by 18 room with no items, traps or enemies. Only the player position and
            // the stairs corner are set.
            var playerLoc = MakeLoc(10, 9);
            // 入り口付近
            var items = new List<FieldItemContentModel>();
            var traps = new List<FieldTrap>();
            var enemies = new List<Enemy>();

            var mapData = @"
..................
..................
..................
..................
..................
..................
..................
..................
..................
..................
..................
..................
..................
..................
..................
";
            return new Data(mapData, 0, stairs, playerLoc, items, traps, enemies);
        }

        static Data GetEndingFloorData()
        {
            // Ending layout: the player faces two rows of enemies with ids 1 to 14 placed just
            // above them.
            var stairs = MakeLoc(0, 0);
            var playerLoc = MakeLoc(6, 9);
            // 入り口付近
            var items = new List<FieldItemContentModel>();
            var traps = new List<FieldTrap>();

            var enemies = new List<Enemy>();
            // Row 5 holds ids 1 to 7 in columns 6 to 12, and row 4 holds ids 8 to 14 in the same
            // columns. None of them gets a status.
            enemies.Add(CreateEnemy(1, new Loc(5, 6)));
            enemies.Add(CreateEnemy(2, new Loc(5, 7)));
            enemies.Add(CreateEnemy(3, new Loc(5, 8)));
            enemies.Add(CreateEnemy(4, new Loc(5, 9)));
            enemies.Add(CreateEnemy(5, new Loc(5, 10)));
            enemies.Add(CreateEnemy(6, new Loc(5, 11)));
            enemies.Add(CreateEnemy(7, new Loc(5, 12)));
            enemies.Add(CreateEnemy(8, new Loc(4, 6)));
            enemies.Add(CreateEnemy(9, new Loc(4, 7)));
            enemies.Add(CreateEnemy(10, new Loc(4, 8)));
            enemies.Add(CreateEnemy(11, new Loc(4, 9)));
            enemies.Add(CreateEnemy(12, new Loc(4, 10)));
            enemies.Add(CreateEnemy(13, new Loc(4, 11)));
            enemies.Add(CreateEnemy(14, new Loc(4, 12)));

            enemies = enemies.Where(e => e != null).ToList();

            var mapData = @"
  ******************************
  ******************************
  ..............................
  ..............................
  ..............................
  ..............................
  ..............................
  ..............................
  ..............................
  ..............................
  ..............................
  ..............................
  ..............................
";
            // Map chip 0 is used for this layout.
            return new Data(mapData, 0, stairs, playerLoc, items, traps, enemies);
        }
    }
}
