/*
 * Turns a fixed floor's CSV layers into ready-to-use map and placement data. The constructor
 * parses the map layer into a character grid ('#' wall, '.' floor, '+' passage, '~' unlisted tile)
 * while noting the player and stairs cells. It then trims the outer margin, pads a new one, and
 * parses the enemy, item, trap and tips layers, shifting every position by the same offset so all
 * layers stay aligned with the padded grid. Validate then drops placements that clash with the map
 * or with each other. Everything is computed once in the constructor, and the Read methods only
 * return the stored results.
 */
using BrateVo.DotRike;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InGame
{
    /// <summary>
    /// 固定フロア読み込みクラス
    /// </summary>
    public class FixedFloorReader
    {
        /// <summary>
        /// Marks an empty or unreadable cell: Parse pads short rows with it, ParseInt returns it on
        /// failure, CollectPositiveOrZero skips it, and ToMapChar turns it into a wall.
        /// </summary>
        private const int NoneValue = -1;
        // TILED内でPlayerのある場所は計算していたら良いがそれっぽく作るには？
        private const int TiledPlayerCellValue = 120; // パイプIDから

        /// <summary>
        /// Holds the finished grid plus the player and stairs positions; either position is null
        /// when no matching tile was found in the map layer.
        /// </summary>
        public class FixedMapData
        {
            /// <summary>
            /// 固定マップフロアのマップ
            /// </summary>
            public char[,] Map { get; private set; }

            /// <summary>
            /// 固定マップフロアの初期プレイヤーの位置
            /// </summary>
            public Loc? PlayerLoc { get; private set; }
            public Loc? StairsLoc { get; private set; }


            public FixedMapData(char[,] map, Loc? playerLoc, Loc? stairsLoc)
            {
                Map = map;
                PlayerLoc = playerLoc;
                StairsLoc = stairsLoc;
            }
        }

        /// <summary>
        /// One enemy placement; its id has already been shifted by ParseEnemyLayer and its position
        /// by the constructor's margin offset.
        /// </summary>
        public class FixedEnemyData
        {
            /// <summary>
            /// 敵ID
            /// </summary>
            public int EnemyId { get; private set; }

            /// <summary>
            /// 位置
            /// </summary>
            public Loc Loc { get; private set; }

            public FixedEnemyData(int enemyId, Loc loc)
            {
                this.EnemyId = enemyId;
                this.Loc = loc;
            }
        }

        /// <summary>
        /// One item placement whose id was already mapped from the raw layer value in
        /// ParseItemLayer.
        /// </summary>
        public class FixedItemData
        {
            /// <summary>
            /// アイテムID
            /// </summary>
            public int ItemId { get; private set; }

            /// <summary>
            /// 位置
            /// </summary>
            public Loc Loc { get; private set; }

            public FixedItemData(int itemId, Loc loc)
            {
                this.ItemId = itemId;
                this.Loc = loc;
            }
        }

        /// <summary>
        /// One trap placement; its id is the raw layer value plus 100.
        /// </summary>
        public class FixedTrapData
        {
            /// <summary>
            /// トラップID
            /// </summary>
            public int TrapId { get; private set; }

            /// <summary>
            /// 位置
            /// </summary>
            public Loc Loc { get; private set; }

            public FixedTrapData(int trapId, Loc loc)
            {
                this.TrapId = trapId;
                this.Loc = loc;
            }
        }

        /// <summary>
        /// One tips placement; its id is the raw layer value plus 1.
        /// </summary>
        public class FixedTipsData
        {
            /// <summary>
            /// TipsID
            /// </summary>
            public int TipsId { get; private set; }

            /// <summary>
            /// 位置
            /// </summary>
            public Loc Loc { get; private set; }

            public FixedTipsData(int tipsId, Loc loc)
            {
                this.TipsId = tipsId;
                this.Loc = loc;
            }
        }


        // マップ
        private FixedMapData _fixedMapData;

        // 敵
        private FixedEnemyData[] _fixedEnemyDataArray;

        // アイテム
        private FixedItemData[] _fixedItemDataArray;

        // トラップ
        private FixedTrapData[] _fixedTrapDataArray;

        // Tips
        private FixedTipsData[] _fixedTipsDataArray;


        /// <summary>
        /// All parsing and filtering happen here, so every Read method returns finished data. A
        /// layer whose data string is null leaves its array null.
        /// </summary>
        public FixedFloorReader(FixedFloorMaster fixedFloorMaster)
        {
            // マップレイヤー解析は時間がかかるので
            // コンストラクタ内で済ませておく

            // 固定マップに上下左右に任意の余白をつける
            // usize マップ画面が大き過ぎ場合はマップデータをTiledで初期化して
            // そこから画面に収まるようにマージンを設ける
            var originalF = ParseMapLayer(fixedFloorMaster.MapData);
            // Item1 is the trimmed grid. Item2 is subtracted from the new margin below, so
            // positions taken from the untrimmed layers land on the same cells of the padded grid.
            var trimResult = Utils.TrimMargin(originalF.Map);
            int maxDotRow = 10;
            int maxDotCol = 4;
            var shere = Utils.WithMargin(trimResult.Item1, maxDotRow, maxDotCol);
            // Example: if Item2 is (3,2), the offset is (7,2), so a cell read at (5,5) ends up at
            // (12,7).
            var marginOffset = new Loc(maxDotRow, maxDotCol) - trimResult.Item2;
            // A null player or stairs position stays null here, because the nullable addition is
            // lifted.
            _fixedMapData = new FixedMapData(
                shere,
                originalF.PlayerLoc + marginOffset,
                originalF.StairsLoc + marginOffset
            );

            // 敵キャラクターレイヤー
            {
                var _fixedEnemyDataList = ParseEnemyLayer(fixedFloorMaster.EnemyData);
                if (_fixedEnemyDataList != null)
                {
                    // Each placement is rebuilt with the shifted position, and its id passes
                    // through unchanged; the same pattern repeats for items, traps and tips.
                    _fixedEnemyDataArray = _fixedEnemyDataList.Select(e => 
                        new FixedEnemyData(e.EnemyId, e.Loc + marginOffset)
                        ).ToArray();
                }
            }

            // アイテムレイヤー
            {
                var _fixedItemDataList = ParseItemLayer(fixedFloorMaster.ItemData);
                if (_fixedItemDataList != null)
                {
                    _fixedItemDataArray = _fixedItemDataList.Select(e =>
                        new FixedItemData(e.ItemId, e.Loc + marginOffset)
                        ).ToArray();
                }
            }

            // トラップレイヤー
            {
                var _fixedTrapDataList = ParseTrapLayer(fixedFloorMaster.TrapData);
                if (_fixedTrapDataList != null)
                {
                    _fixedTrapDataArray = _fixedTrapDataList.Select(e =>
                        new FixedTrapData(e.TrapId, e.Loc+ marginOffset)
                        ).ToArray();
                }
            }

            // Tipsレイヤー
            {
                var _fixedTipsDataList = ParseTipsLayer(fixedFloorMaster.TipsData);
                if (_fixedTipsDataList != null)
                {
                    _fixedTipsDataArray = _fixedTipsDataList.Select(e =>
                         new FixedTipsData(e.TipsId, e.Loc+ marginOffset)
                        ).ToArray();
                }
            }

            // 初期化時のバリエーションに通常ダンジョンにない
            // 配置ができるのでバリデートをかける
            Validate();
        }

        /// <summary>
        /// Runs after every layer has been shifted, because it indexes the padded map with each
        /// position. It replaces arrays instead of editing them. Order matters: items are filtered
        /// by cell before traps are checked against them, so an item dropped for standing on a wall
        /// no longer removes a trap on its cell.
        /// </summary>
        private void Validate()
        {
            // MAPチップが穴以外の場所にのみ生成
            if (_fixedEnemyDataArray != null)
            {
                _fixedEnemyDataArray = _fixedEnemyDataArray
                    .Where(e =>
                    {
                        var loc = e.Loc;
                        // Enemies may stand on anything but a wall, so floor, passage and '~'
                        // cells all keep them.
                        return _fixedMapData.Map[loc.Row, loc.Col] != '#';
                    })
                    .ToArray();
            }

            // MAPチップが床か通路に生成
            if (_fixedItemDataArray != null)
            {
                _fixedItemDataArray = _fixedItemDataArray
                    .Where(e =>
                    {
                        var loc = e.Loc;
                        char cell = _fixedMapData.Map[loc.Row, loc.Col];
                        // Only floor or passage cells keep an item; walls and '~' cells drop it.
                        // Traps below follow the same rule.
                        return cell == '.' || cell == '+';
                    })
                    .ToArray();
            }
            if (_fixedTrapDataArray != null)
            {
                _fixedTrapDataArray = _fixedTrapDataArray
                    .Where(e =>
                    {
                        var loc = e.Loc;
                        char cell = _fixedMapData.Map[loc.Row, loc.Col];
                        return cell == '.' || cell == '+';
                    })
                    .ToArray();
            }

            // アイテムと罠は同じ座標にある場合罠を優先で消す
            if (_fixedItemDataArray != null && _fixedTrapDataArray != null)
            {
                // When an item and a trap share a cell, the item stays and the trap is dropped.
                HashSet<Loc> itemLocs = new HashSet<Loc>(_fixedItemDataArray.Select(e => e.Loc));
                _fixedTrapDataArray = _fixedTrapDataArray
                    .Where(e => !itemLocs.Contains(e.Loc))
                    .ToArray();
            }

            // プレイヤーと敵が同じ座標にある場合プレイヤーを優先して消す
            if (_fixedMapData.PlayerLoc.HasValue && _fixedEnemyDataArray != null)
            {
                // An enemy on the player's start cell is dropped; the player position itself is
                // never changed.
                Loc playerLoc = _fixedMapData.PlayerLoc.Value;
                _fixedEnemyDataArray = _fixedEnemyDataArray
                    .Where(e => e.Loc != playerLoc)
                    .ToArray();
            }
        }


        // 下りの階段
        private bool IsStairs(int tileId)
        {
            // These three ids count as stairs. ToMapChar also maps them to '.', so the stairs cell
            // stays walkable floor.
            switch (tileId)
            {
                // SandStoneTiles
                case 96:
                // IceGroundTiles
                case 97:
                // GlassInfectionTile
                case 98:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 整数解析失敗時は-1か指定された値を返す
        /// </summary>
        /// <param name="s"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private int ParseInt(string s, int defaultValue = NoneValue)
        {
            int result;
            // Empty strings, spaces or non-numbers all fall back to defaultValue, so a blank CSV
            // field becomes -1.
            if (int.TryParse(s, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// Turns CSV text into a rectangular int grid, with one row per line and one column per
        /// comma field, sized to the longest row. Example: "1,2\n3" gives [[1,2],[3,-1]].
        /// </summary>
        private int[,] Parse(string data)
        {
            // Trimming first removes leading and trailing blank lines, so they don't become rows
            // of -1.
            string[] rows = data.Trim().SplitLines();
            List<int[]> layer = new List<int[]>();
            var maxCols = 0;
            for (int i = 0; i < rows.Length; i++)
            {
                layer.Add(rows[i].Split(',').Select(e => ParseInt(e)).ToArray());
                maxCols = Math.Max(maxCols, layer.Last().Length);
            }

            var rowSize = layer.Count;
            var colSize = maxCols;
            // Prefilling with NoneValue is what pads short rows, since the copy loop below stops
            // at each row's own length.
            var m = Utils.CreateArray2D(rowSize, colSize, NoneValue);

            for (int r = 0; r < rowSize; ++r)
            {
                for (var c = 0; c < colSize; ++c)
                {
                    if (c >= layer[r].Length)
                    {
                        break;
                    }
                    m[r, c] = layer[r][c];
                }
            }
            return m;
        }

        /// <summary>
        /// CSVデータからマップを解析する
        /// </summary>
        /// <param name="data">モデルのエンコードしたデータ</param>
        /// <returns></returns>
        private FixedMapData ParseMapLayer(string data)
        {
            var m = Parse(data);
            int rowSize = m.GetLength(0);
            int colSize = m.GetLength(1);

            char[,] map = new char[rowSize, colSize];

            Loc? playerLoc = null;
            Loc? stairsLoc = null;

            for (var i = 0; i < rowSize; ++i)
            {
                for (var j = 0; j < colSize; ++j)
                {
                    // If several stairs or player tiles exist, the last one in row-major order
                    // wins, because each match overwrites the previous one.
                    if (IsStairs(m[i, j]))
                    {
                        stairsLoc = new Loc(i, j);
                    }
                    else if (m[i, j] == TiledPlayerCellValue)
                    {
                        playerLoc = new Loc(i, j);
                    }
                    // Player and stairs tiles are still converted, both to '.', so their cells
                    // stay walkable.
                    map[i, j] = ToMapChar(m[i, j]);
                }
            }
            // 通路の判定
            map = ParsePassage(map);

            return new FixedMapData(map, playerLoc, stairsLoc);
        }

        /// <summary>
        /// Tiledから取り出したマップデータには通路がないので
        /// 特殊な位置にある通常の床タイルを通路にする
        /// </summary>
        /// <param name="g">Tiledのマップからそのまま作ったデータ</param>
        /// <returns></returns>
        private char[,] ParsePassage(char[,] g)
        {
            // Changes g in place and returns the same array, in two passes. First, every '.' with
            // walls directly above and below, or directly left and right, becomes '+'. Second,
            // every remaining '.' with at least two '+' orthogonal neighbours becomes '+'.
            int rows = g.GetLength(0);
            int cols = g.GetLength(1);

            // 座標から y,x の値の取得。
            // 範囲外は無条件で壁にすることに注意
            Func<Loc, char> getCell = loc =>
                (0 > loc.Row || loc.Row >= rows || 0 > loc.Col || loc.Col >= cols) ? '#' : g[loc.Row, loc.Col];

            // 通路お判定（予備）
            Func<Loc, bool> f = loc =>
            {
                // Only plain floor can become a passage. Because this pass writes '+' into g as it
                // scans, neighbours already turned to '+' are not '#' and never count as walls.
                if (g[loc.Row, loc.Col] != '.')
                {
                    return false;
                }
                // 水平に通路
                if (getCell(new Loc(loc.Row - 1, loc.Col)) == '#' &&
                    getCell(new Loc(loc.Row + 1, loc.Col)) == '#')
                {
                    return true;
                }
                // 直交に通路
                if (getCell(new Loc(loc.Row, loc.Col - 1)) == '#' &&
                    getCell(new Loc(loc.Row, loc.Col + 1)) == '#')
                {
                    return true;
                }

                return false;
            };

            // 指定座標周囲の通路の個数を取得
            Func<Loc, int> getNearByPassageCount = loc =>
            {
                // Counts only '+' among the four orthogonal neighbours; out-of-range cells read as
                // '#' and never count.
                int count = 0;
                if (getCell(new Loc(loc.Row - 1, loc.Col)) == '+') count++;
                if (getCell(new Loc(loc.Row + 1, loc.Col)) == '+') count++;
                if (getCell(new Loc(loc.Row, loc.Col - 1)) == '+') count++;
                if (getCell(new Loc(loc.Row, loc.Col + 1)) == '+') count++;
                return count;
            };

            // 先に予備の通路判定をし、
            // そのあと予備の通路のみの周囲を見て
            // 通路ならば、床として通る。
            // 斜めも、嘘をつく(浅いビリ
            // 通路判定
            for (int i = 0; i < rows; ++i)
            {
                for (int j = 0; j < cols; ++j)
                {
                    // Example: in a row "#.#", the middle '.' has walls on its left and right and
                    // becomes '+'.
                    if (f(new Loc(i, j)))
                    {
                        g[i, j] = '+';
                    }
                }
            }
            for (int i = 0; i < rows; ++i)
            {
                for (int j = 0; j < cols; ++j)
                {
                    Loc loc = new Loc(i, j);
                    // 足元床
                    if (getCell(loc) == '.')
                    {
                        // 床で周囲に通路があれば通路マップへ
                        var nearbyPassageCount = getNearByPassageCount(loc);
                        // Two or more '+' neighbours turn a floor cell into passage, such as a
                        // corner joining a horizontal and a vertical corridor. Cells changed
                        // earlier in this scan count for later ones, so the result follows
                        // row-major order.
                        if (2 <= nearbyPassageCount)
                        {
                            g[i, j] = '+';
                        }
                    }
                }
            }
            return g;
        }

        /// <summary>
        /// 受け取ったデータを０以上の値を吐き出す
        /// 敵キャラやアイテムなどIDがNULLのみを表す-1で作られたものを解析
        /// </summary>
        /// <param name="data">ModelからエンコードしたCSVデータ</param>
        /// <returns>左から順に対象の０～ｎなint型データと値が描かれていた座標</returns>
        private IEnumerable<Tuple<int, Loc>> CollectPositiveOrZero(string data)
        {
            // The method is lazy: the CSV is parsed only when the sequence is enumerated, and each
            // enumeration parses it again. Cells below zero, including blanks read as -1, are
            // skipped, and values come out in row-major order with their grid position.
            int[,] m = Parse(data);
            int rows = m.GetLength(0);
            int cols = m.GetLength(1);
            for (var i = 0; i < rows; ++i)
            {
                for (var j = 0; j < cols; ++j)
                {
                    if (m[i, j] >= 0)
                    {
                        yield return Tuple.Create(m[i, j], new Loc(i, j));
                    }
                }
            }
        }

        #region ========================================================ユニット解析

        /// <summary>
        /// 敵キャラ配置情報をパースする
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private FixedEnemyData[] ParseEnemyLayer(string data)
        {
            // A null layer yields null, and the constructor then leaves the matching array null.
            if (data == null)
            {
                return null;
            }
            return CollectPositiveOrZero(data).Select(e =>
            {
                int enemyId = e.Item1;
                Loc loc = e.Item2;
                // Layer values start at 0, so enemy ids start at 1.
                int gameId = enemyId + 1;
                return new FixedEnemyData(gameId, loc);
            }).ToArray();
        }

        /// <summary>
        /// アイテム配置情報をパースする
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private FixedItemData[] ParseItemLayer(string data)
        {
            if (data == null)
            {
                return null;
            }
            // 指定IDリストから、対象のIDを取り出し、
            // それを@引数をもとにIDを作る。
            return CollectPositiveOrZero(data).Select(e =>
            {
                int orderId = e.Item1;
                Loc loc = e.Item2;

                // Each block of 15 layer values maps to one id range. Example: 37 gives tablePos 2
                // and pos 7, so id 307; 80 gives tablePos 5 and pos 5, so id 500+15+5 = 520; 180
                // gives tablePos 12 and pos 0, so id 915.
                int BASE_NUMBER = 15;
                int tablePos = orderId / BASE_NUMBER;
                int pos = orderId % BASE_NUMBER;
                // Layer values of 195 or more reach no case, so their id stays 0.
                int itemBaseId = 0;
                switch (tablePos)
                {
                    case 0:
                        itemBaseId = 100 + pos;
                        break;
                    case 1:
                        itemBaseId = 200 + pos;
                        break;
                    case 2:
                        itemBaseId = 300 + pos;
                        break;
                    case 3:
                        itemBaseId = 400 + pos;
                        break;
                    case 4:
                    case 5:
                        itemBaseId = 500 + (tablePos - 4) * 15 + pos;
                        break;
                    case 6:
                    case 7:
                        itemBaseId = 600 + (tablePos - 6) * 15 + pos;
                        break;
                    case 8:
                    case 9:
                        itemBaseId = 700 + (tablePos - 8) * 15 + pos;
                        break;
                    case 10:    // バトルアイテム
                        itemBaseId = 800 + pos;
                        break;
                    case 11:
                    case 12:
                        itemBaseId = 900 + (tablePos - 11) * 15 + pos;
                        break;
                }

                return new FixedItemData(itemBaseId, loc);
            }).ToArray();
        }

        /// <summary>
        /// トラップテーブルをパースする
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private FixedTrapData[] ParseTrapLayer(string data)
        {
            if (data == null)
            {
                return null;
            }
            return CollectPositiveOrZero(data).Select(e =>
            {
                int trapId = e.Item1;
                Loc loc = e.Item2;
                // Layer value 0 becomes trap id 100.
                int gameId = trapId + 100;

                return new FixedTrapData(gameId, loc);
            }).ToArray();
        }

        /// <summary>
        /// TipsテーブルをTiledの配列から解析する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private FixedTipsData[] ParseTipsLayer(string data)
        {
            if (data == null)
            {
                return null;
            }
            return CollectPositiveOrZero(data).Select(e =>
            {
                int tipsId = e.Item1;
                Loc loc = e.Item2;
                // Tips ids start at 1, like enemy ids.
                int gameId = tipsId + 1;

                return new FixedTipsData(gameId, loc);
            }).ToArray();
        }

        #endregion

        /// <summary>
        /// 2D用タイルIdから変換する
        /// </summary>
        /// <param name="tileChipId"></param>
        /// <returns></returns>
        private char ToMapChar(int tileChipId)
        {
            // Maps each tile id to '#' or '.'. Any id not listed falls through to '~', which
            // counts as neither wall in ParsePassage nor floor in Validate.
            switch (tileChipId)
            {
                // Blank cells, which are -1 after Parse, become walls, so everything outside the
                // drawn tiles is solid.
                case -1:
                    return '#';
                // TileMap1_001
                case 0:
                // TileMap1_002
                case 1:
                case 2:
                    return '.';

                // TileMap1_004
                case 12:
                case 13:
                case 14:
                    return '#';


                // TileMap1_007(頂点側オブジェクト類の該当箇所が同じ)
                // == TileMap1_011(床側オブジェクト類の該当箇所が同じ)
                // TileMap1_009(オブジェクト類のみ描画。非通行不可の場所)
                // TileMap1_009奇数(オブジェクト類のみ描画。非通行不可の場所なので逆に非通行可能な場所)
                // TileMap1_013奇数(..)
                // TileMap1_013(空間の境目類。)
                // TIEMap1_006(建物のみ。・ハイレベル・建物内／建物外などのゲームには不要類)
                case 24:
                case 25:
                case 26:
                case 36:
                case 38:
                    return '#';

                // ?
                case 48: // _004,_007 == 
                case 49: // _005,_008(どこか光るスイッチ?)
                case 50: // 000,003? (ここにもどこか光るスイッチ)
                    return '#';


                // ?
                // TileMap1_007この辺りまで
                case 60: // _005
                case 61: // _006(矢印・補助テロップ？)
                    return '#';



                // ?
                // TileMap1_011(床オブジェクト類)
                case 72: // _004,_007(普通の壁、穴か隙間)
                case 73: // _005,_008(窪んでいる穴か隙間?階段っぽい)
                    return '#';


                // TileMap1_013/TileMap1_013奇数
                case 84: // _004,_007
                case 85: //_005,_008
                case 86: // _006,_009
                    return '#';


                // TileMap1_010 ダンジョンで使われている床
                case 96:
                case 97:
                case 98:
                    return '.';

                // 穴
                case 108:
                case 109:
                    // TileMap1_002/004 002
                    return '#';

                // 床
                case 120: // 固定マップでは対象外だが、Scene以外の画面へのGam位置を指定する
                    return '.';

                default:
                    return '~';
            }
        }



        /// <summary>
        /// マップデータ
        /// </summary>
        /// <returns></returns>
        public FixedMapData ReadMapData()
        {
            // Returns the same instance on every call. The Map array inside it is shared, not
            // copied, so changes to it are seen by every caller.
            return _fixedMapData;
        }

        /// <summary>
        /// 敵キャラクターレイヤー
        /// </summary>
        /// <returns></returns>
        public FixedEnemyData[] ReadEnemyDataArray()
        {
            // Null when the enemy layer string was null; otherwise the array left by Validate,
            // which may be empty.
            return _fixedEnemyDataArray;
        }

        /// <summary>
        /// アイテムレイヤ
        /// </summary>
        /// <returns></returns>
        public FixedItemData[] ReadItemDataArray()
        {
            // Null when the item layer string was null; otherwise the array filtered by cell type
            // in Validate.
            return _fixedItemDataArray;
        }

        /// <summary>
        /// トラップレイヤー
        /// </summary>
        /// <returns></returns>
        public FixedTrapData[] ReadTrapDataArray()
        {
            // Null when the trap layer string was null; otherwise the array with wall cells and
            // item-shared cells removed.
            return _fixedTrapDataArray;
        }

        /// <summary>
        /// Tipsレイヤー
        /// </summary>
        /// <returns></returns>
        public FixedTipsData[] ReadTipsDataArray()
        {
            // Null when the tips layer string was null. Tips are not filtered by Validate, so
            // every parsed placement remains.
            return _fixedTipsDataArray;
        }
    }
}
