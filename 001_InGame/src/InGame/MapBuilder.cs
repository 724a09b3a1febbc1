/*
 * Turns a character grid into a MapData: unknown characters become walls, rooms are found by
 * flood-filling floor cells, optional water is scattered inside rooms, and stairs are placed when
 * no location is given. Build runs validation, room collection, MakeWater and a per-room re-copy
 * in that order, so rooms are found before any water is added and their copies are refreshed
 * afterwards. MakeWater undoes each water cell after which IsSplitRoom reports a split room, then
 * clears water along a shortest path between every pair of inner entrances. The helpers share one
 * mutable grid copy, which each step edits in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using WelneLio.Randoms;

namespace InGame
{
    public static class MapBuilder
    {
        /// <summary>
        /// The caller's array is copied first, so only the copy is validated and watered. waterRate
        /// is a percentage of floor cells to attempt as water, clamped to 0–100 inside MakeWater.
        /// </summary>
        public static MapData Build(char[,] mapDataWithoutWater, Loc? stairsLoc, int waterRate, RandomBase random)
        {
            var mapData = ValidateMapData(mapDataWithoutWater.Copy());
            var rooms = CollectRooms(mapData);
            mapData = MakeWater(mapData, rooms, waterRate, stairsLoc, random);
            // Room bounds come from the dry map, but each room's cell copy is taken again here so
            // it shows the water MakeWater added.
            var roomsWithWater = rooms.Select(room => CreateRoomWithWater(mapData, room)).ToArray();
            // An explicit stairsLoc is used as given; MakeWater has already kept water off it.
            // Otherwise stairs are chosen from the watered rooms.
            return new MapData(mapData, roomsWithWater, stairsLoc ?? PlaceStairs(roomsWithWater, random));
        }

        /// <summary>
        /// Water from the input is kept exactly as drawn, and none is generated.
        /// </summary>
        public static MapData BuildFixed(char[,] mapDataWithWater, Loc? stairsLoc, RandomBase random)
        {
            // Water cells become floor only in this copy, so CollectRooms floods through them and
            // a room is not cut apart by its pools.
            var work = mapDataWithWater.Copy();
            var rows = work.GetLength(0);
            var cols = work.GetLength(1);
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    if (work[i, j] == '~')
                        work[i, j] = '.';
            var mapData = ValidateMapData(work);
            var rooms = CollectRooms(mapData);
            // Water is restored from the unvalidated input after rooms are collected, so room
            // bounds and entrances ignore it while the final grid keeps it.
            for (int i = 0; i < rows; i++) for (int j = 0; j < cols; j++) if (mapDataWithWater[i, j] == '~') mapData[i, j] = '~';
            var roomsFixed = rooms.Select(room => CreateRoomWithWater(mapData, room)).ToArray();
            return new MapData(mapData, roomsFixed, stairsLoc ?? PlaceStairs(roomsFixed, random));
        }

        public static MapData BuildFixedFromDebugFloor(char[,] mapDataWithWater, Loc? stairsLoc, RandomBase random)
        {
            // With waterRate 0, MakeWater returns the grid unchanged. Unlike BuildFixed, '~' cells
            // are not turned into floor first, so CollectRooms does not flood through them.
            return Build(mapDataWithWater, stairsLoc, 0, random);
        }

        /// <summary>
        /// The room's bounding box is re-copied from the current grid; id, position and both
        /// entrance lists are carried over unchanged.
        /// </summary>
        static Room CreateRoomWithWater(char[,] mapData, Room noWaterRoom)
        {
            var r = noWaterRoom;
            var roomMapData = mapData.PartialCopy(r.Row, r.Col, r.Height, r.Width);
            return new Room(r.Id, r.Row, r.Col, roomMapData, r.InnerEntrances, r.OuterEntrances);
        }

        /// <summary>
        /// Makes up to 100 random tries, each picking a room and then a cell from it, and rejects
        /// any cell that is one of that room's inner entrances.
        /// </summary>
        static Loc PlaceStairs(Room[] rooms, RandomBase random)
        {
            for (int i = 0; i < 100; i++)
            {
                var room = rooms.Choose(random);
                var loc = room.RandomRoomCellLoc(random);
                if (!room.IsInnerEntrance(loc))
                    return loc;
            }
            Assert.Fail("階段を配置できませんでした(空きスペースが見つかりません)");
            return Loc.Zero;
        }

        /// <summary>
        /// Works in place and returns the same array: space, '#', '+', '.' and '~' are kept, and
        /// any other character becomes '#'.
        /// </summary>
        static char[,] ValidateMapData(char[,] mapData)
        {
            var rows = mapData.GetLength(0);
            var cols = mapData.GetLength(1);
            for (int r = 0; r < rows; ++r)
                for (int c = 0; c < cols; ++c)
                    switch (mapData[r, c])
                    {
                        case ' ': case '#':
                        case '+': case '.': case '~':
                            break;
                        default:
                            mapData[r, c] = '#';
                            break;
                    }
            return mapData;
        }

        /// <summary>
        /// The returned predicate is true when a location lies outside 0..rows-1 by 0..cols-1.
        /// </summary>
        static Func<Loc, bool> CreateOutOfMapFunc(int rows, int cols)
        {
            return location =>
            {
                var row = location.Row;
                var col = location.Col;
                return row < 0 || row >= rows || col < 0 || col >= cols;
            };
        }

        /// <summary>
        /// Each room is a 4-connected region of '.' cells. Its id is its index in the result, and
        /// its cell data is the bounding box of the region, so the box can also hold walls or other
        /// cells.
        /// </summary>
        static Room[] CollectRooms(char[,] mapData)
        {
            var rows = mapData.GetLength(0);
            var cols = mapData.GetLength(1);

            var isOutOfMap = CreateOutOfMapFunc(rows, cols);

            var rooms = new List<Room>();
            var checkedFlags = new bool[rows, cols];
            var deltas = new[]
            {
                new[] { -1, 0 },
                new[] { 1, 0 },
                new[] { 0, -1 },
                new[] { 0, 1 },
            };
            for (var r0 = 0; r0 < rows; ++r0)
            {
                for (var c0 = 0; c0 < cols; ++c0)
                {
                    // Cells already visited or not floor are skipped, so each region is flooded
                    // once, from its first cell in row-major order.
                    if (checkedFlags[r0, c0] || mapData[r0, c0] != '.')
                        continue;
                    Assert.IsTrue(mapData[r0, c0] == '.');
                    int r_min = r0, r_max = r0;
                    int c_min = c0, c_max = c0;
                    var innerEntrances = new List<Loc>();
                    var outerEntrances = new List<Loc>();
                    var queue = new Queue<Loc>();
                    queue.Enqueue(new Loc(r0, c0));
                    while (queue.Count > 0)
                    {
                        var current = queue.Dequeue();
                        // A cell can be queued more than once before it is visited, so it is
                        // checked again at dequeue time.
                        if (isOutOfMap(current) || checkedFlags[current.Row, current.Col])
                            continue;
                        checkedFlags[current.Row, current.Col] = true;
                        r_min = Math.Min(r_min, current.Row);
                        r_max = Math.Max(r_max, current.Row);
                        c_min = Math.Min(c_min, current.Col);
                        c_max = Math.Max(c_max, current.Col);
                        foreach (var delta in deltas)
                        {
                            var adjacentRow = current.Row + delta[0];
                            var adjacentCol = current.Col + delta[1];
                            var neighbor = new Loc(adjacentRow, adjacentCol);
                            if (isOutOfMap(neighbor) || checkedFlags[adjacentRow, adjacentCol])
                                continue;
                            switch (mapData[adjacentRow, adjacentCol])
                            {
                                case '.':
                                    queue.Enqueue(neighbor);
                                    break;
                                // A floor cell next to a door is recorded as an inner entrance and
                                // the door as the matching outer entrance. A floor cell next to
                                // two doors appears twice in the inner list.
                                case '+':
                                    innerEntrances.Add(current);
                                    outerEntrances.Add(neighbor);
                                    break;
                            }
                        }
                    }
                    // Example: a region spanning rows 2..4 and columns 3..7 gives height 3, width
                    // 5 and a 3×5 copy taken from (2, 3).
                    var roomNo = rooms.Count;
                    var height = r_max - r_min + 1;
                    var width = c_max - c_min + 1;
                    var partialMapData = mapData.PartialCopy(r_min, c_min, height, width);
                    var room = new Room(
                        roomNo, r_min, c_min,
                        mapData: partialMapData,
                        innerEntrances: innerEntrances.ToArray(),
                        outerEntrances: outerEntrances.ToArray());
                    rooms.Add(room);
                }
            }
            Assert.IsTrue(rooms.Count > 0);
            return rooms.ToArray();
        }

        /// <summary>
        /// Returns the first room whose IsInside accepts loc, in room order.
        /// </summary>
        static Room FindRoom(Loc loc, Room[] rooms)
        {
            for (var i = 0; i < rooms.Length; ++i)
                if (rooms[i].IsInside(loc))
                    return rooms[i];
            Assert.Fail("loc が部屋に属していません: {0}", loc);
            return null;        // NOTREACHED
        }

        /// <summary>
        /// Floods from one floor cell of the room using all 8 directions, stopping only at
        /// non-floor cells or the map edge, and reports true if any floor cell in the room's
        /// bounding box was not reached. Diagonal contact therefore counts as connected.
        /// </summary>
        static bool IsSplitRoom(Room room, char[,] mapData, bool[,] used)
        {
            // 部屋内の1点を見つける
            var loc = Loc.Zero;
            // The first '.' in row-major order within the box is the flood's start.
            for (var r = room.Row; r <= room.EndRow; ++r)
            {
                var found = false;
                for (var c = room.Col; c <= room.EndCol; ++c)
                {
                    if (mapData[r, c] == '.')
                    {
                        loc = new Loc(r, c);
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
            Assert.IsFalse(loc == Loc.Zero);

            var rows = mapData.GetLength(0);
            var cols = mapData.GetLength(1);
            // The caller's used buffer is cleared on each call so one array serves every check in
            // MakeWater.
            Array.Clear(used, 0, used.Length);
            var queue = new Queue<Loc>();
            queue.Enqueue(loc);
            while (queue.Count > 0)
            {
                var v = queue.Dequeue();
                if (v.Row < 0 || v.Row >= rows || v.Col < 0 || v.Col >= cols)
                    continue;
                if (mapData[v.Row, v.Col] != '.' || used[v.Row, v.Col])
                    continue;
                used[v.Row, v.Col] = true;

                // All eight neighbours are queued without filtering; bounds, cell type and visit
                // state are checked when they are dequeued.
                for (var dr = -1; dr <= 1; ++dr)
                    for (var dc = -1; dc <= 1; ++dc)
                        if ((Math.Abs(dr) + Math.Abs(dc)) > 0)
                            queue.Enqueue(v + new Loc(dr, dc));
            }

            var f = false;
            for (var r = room.Row; r <= room.EndRow; ++r)
                for (var c = room.Col; c <= room.EndCol; ++c)
                    if (mapData[r, c] == '.' && !used[r, c])
                    {
                        f = true;
                        break;
                    }
            return f;
        }

        /// <summary>
        /// Builds a weighted candidate list for water: each bounding-box corner is added 6 times,
        /// each other border cell 3 times and each interior cell once, so after shuffling, pools
        /// tend to start at corners and walls. Example for a 3×4 box: 24 corner entries, 18 border
        /// entries and 2 interior entries.
        /// </summary>
        static Loc[] CollectWaterCandidateLocs(Room[] rooms, char[,] mapData)
        {
            var locs = new List<Loc>();
            foreach (var room in rooms)
            {
                for (var i = 0; i < 6; ++i)
                {
                    foreach (var r in new[] { room.Row, room.EndRow })
                        foreach (var c in new[] { room.Col, room.EndCol })
                            locs.Add(new Loc(r, c));
                }
                for (var i = 0; i < 3; ++i)
                {
                    for (int r = room.Row + 1; r < room.EndRow; r++)
                    {
                        locs.Add(new Loc(r, room.Col));
                        locs.Add(new Loc(r, room.EndCol));
                    }

                    for (int c = room.Col + 1; c < room.EndCol; c++)
                    {
                        locs.Add(new Loc(room.Row, c));
                        locs.Add(new Loc(room.EndRow, c));
                    }
                }
                for (var r = room.Row + 1; r < room.EndRow; ++r)
                    for (var c = room.Col + 1; c < room.EndCol; ++c)
                        locs.Add(new Loc(r, c));
            }
            // Only cells that are floor now are kept; duplicates remain, and MakeWater skips any
            // that are already water.
            return locs.Where(e => mapData[e.Row, e.Col] == '.').ToArray();
        }

        static int CountCell(char[,] mapData, char cell)
        {
            var rows = mapData.GetLength(0);
            var cols = mapData.GetLength(1);
            var c = 0;
            for (var r = 0; r < rows; ++r)
                for (var x = 0; x < cols; ++x)
                    if (mapData[r, x] == cell)
                        ++c;
            return c;
        }

        /// <summary>
        /// Makes up to 3 random tries. A pool with fewer than 3 cells is accepted at once, and a
        /// larger one only when Next(4) returns 3 or more, which favours growing small pools.
        /// Returns null if every try is rejected.
        /// </summary>
        static int? ChoiceWaterhole(List<List<Loc>> waterholes, RandomBase random)
        {
            for (var i = 0; i < 3; ++i)
            {
                var wh = random.Next(waterholes.Count);
                if (waterholes[wh].Count < 3 || random.Next(4) >= 3)
                    return wh;
            }
            return null;
        }

        /// <summary>
        /// Places up to n water cells, one per outer iteration, with up to 3 attempts each. An
        /// attempt either grows an existing pool from a random member's cross neighbours or starts
        /// a new pool from the candidate list.
        /// </summary>
        static char[,] MakeWater(char[,] mapData, Room[] rooms, int waterRate, Loc? stairsLoc, RandomBase random)
        {
            waterRate = waterRate.Clamp(0, 100);
            if (waterRate <= 0)
                return mapData;
            var locs = CollectWaterCandidateLocs(rooms, mapData).InplaceShuffle(random).ToList();
            var rows = mapData.GetLength(0);
            var cols = mapData.GetLength(1);
            var used = new bool[rows, cols];
            // Example: 200 floor cells at rate 15 gives 30 iterations; the product is truncated
            // toward zero.
            var n = (int)(CountCell(mapData, '.') * waterRate / 100.0);
            var waterholes = new List<List<Loc>>();
            for (var i = 0; i < n; ++i)
            {
                if (locs.Count == 0)
                    break;
                for (var k = 0; k < 3; ++k)
                {
                    var wh = waterholes.Count;      // wh == (count) -> choice from locs strategy
                    // With at least one pool, growing one is tried when Next(3) is below 2; if
                    // ChoiceWaterhole returns null, a new pool is started instead.
                    if (waterholes.Count > 0 && random.Next(3) < 2)
                    {
                        var wh_ = ChoiceWaterhole(waterholes, random);
                        if (wh_ != null)
                            wh = wh_.Value;
                    }
                    var loc = Loc.Zero;
                    if (wh == waterholes.Count)
                    {
                        loc = locs.Pop();
                    }
                    else
                    {
                        // Only cross neighbours that are still floor qualify; if none do, the
                        // attempt is spent.
                        var cands = waterholes[wh].Choose(random).NeighborsCross()
                            .Where(e => mapData[e.Row, e.Col] == '.');
                        if (!cands.Any())
                            continue;
                        loc = cands.ToList().Choose(random);
                    }
                    // A candidate popped from the list may already be water because the list holds
                    // duplicates.
                    if (mapData[loc.Row, loc.Col] != '.')
                        continue;
                    Assert.IsTrue(mapData[loc.Row, loc.Col] == '.');
                    var room = FindRoom(loc, rooms);
                    // Inner entrances and the stairs cell stay dry so entrances remain reachable
                    // and the stairs stay on floor.
                    if (room.IsInnerEntrance(loc))
                        continue;
                    if (stairsLoc != null && loc == stairsLoc.Value)
                        continue;
                    mapData[loc.Row, loc.Col] = '~';
                    // The cell is made water before the check and reverted if the room's floor is
                    // no longer one region.
                    if (IsSplitRoom(room, mapData, used))
                    {
                        mapData[loc.Row, loc.Col] = '.';
                        continue;
                    }
                    if (wh == waterholes.Count)
                        waterholes.Add(new List<Loc>());
                    waterholes[wh].Add(loc);
                    break;
                }
            }
            // Runs after every pool is placed, so the cleared paths are not flooded again.
            foreach (var room in rooms)
                ReplaceWaterCellByRoomCellOnShortestPath(room, mapData, random);
            return mapData;
        }

        // 部屋内の移動を考えるときに、部屋内の池が邪魔にならないようにする処理
        //
        // 部屋全体が池になる状況を作らない制御が入っているので、移動できないことは起こらないはず。
        static void ReplaceWaterCellByRoomCellOnShortestPath(Room room, char[,] mapData, RandomBase random)
        {
            // With fewer than two inner entrances there is no path between entrances to clear.
            if (room.InnerEntrances.Length <= 1)
                return;
            var rows = mapData.GetLength(0);
            var cols = mapData.GetLength(1);

            var dists = new int[rows, cols];
            var isOutOfMap = CreateOutOfMapFunc(rows, cols);

            var deltas = new[]
            {
                new Loc(-1, 0),
                new Loc(-1, 1),
                new Loc(0, 1),
                new Loc(1, 1),
                new Loc(1, 0),
                new Loc(1, -1),
                new Loc(0, -1),
                new Loc(-1, -1),
            };
            var innerEntrances = room.InnerEntrances;
            // For each entrance except the last, a breadth-first search reaches every other
            // entrance, so every pair gets a cleared path.
            for (var i = 0; i < innerEntrances.Length - 1; i++)
            {
                var start = innerEntrances[i];
                // Shuffling the direction order changes how ties between equally short paths are
                // broken, both here and in TrackBack, which receives the same array.
                deltas.Shuffle(random);
                dists.Fill(Int32.MaxValue);
                var queue = new Queue<Step>();
                // Distances start at 1 at the start cell, which TrackBack's stop condition depends
                // on.
                queue.Enqueue(new Step { loc = start, dist = 1 });
                while (queue.Count > 0)
                {
                    var step = queue.Dequeue();
                    var loc = step.loc;
                    if (isOutOfMap(loc) || mapData[loc.Row, loc.Col] == '#' || mapData[loc.Row, loc.Col] == '+')
                        continue;
                    // Cells arrive in non-decreasing distance, so the first visit records the
                    // shortest distance and later ones are dropped.
                    if (step.dist >= dists[loc.Row, loc.Col])
                        continue;
                    dists[loc.Row, loc.Col] = step.dist;

                    // The start itself matches with distance 1, and TrackBack then does nothing.
                    if (room.InnerEntrances.Any(e => e == loc))
                        TrackBack(step.dist, start, loc, mapData, dists, deltas);

                    foreach (var delta in deltas)
                    {
                        var adjacentLoc = new Loc(loc.Row + delta.Row, loc.Col + delta.Col);
                        queue.Enqueue(new Step { loc = adjacentLoc, dist = step.dist + 1 });
                    }
                }
            }
        }

        /// <summary>
        /// Walks from dst back toward src, each time moving to a neighbour whose recorded distance
        /// is one less, and turns water on that path into floor. dst is not changed; it is an inner
        /// entrance and never became water.
        /// </summary>
        static void TrackBack(int dist, Loc src, Loc dst, char[,] mapData, int[,] distTable, Loc[] deltas)
        {
            var rows = mapData.GetLength(0);
            var cols = mapData.GetLength(1);
            // Example: dist 4 takes three steps, through cells at distance 3, 2 and 1, the last
            // being src. When dst is reached, every cell nearer to src already holds its final
            // distance.
            var d = dist;
            var loc = dst;

            while (d > 1) // ここで出る 1 は、src + deltas の地点なので src == loc.
            {
                var next = Loc.Zero;
                foreach (var delta in deltas)
                {
                    var row = loc.Row + delta.Row;
                    var col = loc.Col + delta.Col;
                    // Unvisited cells hold Int32.MaxValue, which in an unchecked context wraps to
                    // a negative number when 1 is added, so it never equals d and such cells are
                    // never chosen.
                    if (0 <= row && row < rows && 0 <= col && col < cols
                        && (distTable[row, col] + 1) == d)
                    {
                        next = new Loc(row, col);
                        break;
                    }
                }
                Assert.IsFalse(next == Loc.Zero);
                loc = next;
                d--;
                if (mapData[loc.Row, loc.Col] == '~')
                    mapData[loc.Row, loc.Col] = '.';
            }
        }

        /// <summary>
        /// Queue entry for the entrance-to-entrance search: a location and its step count from the
        /// start.
        /// </summary>
        struct Step
        {
            public Loc loc;
            public int dist;
        }
    }
}
