/*
 * These tests run RandomMapGenerator on a seeded Random and examine the char grid it returns. A
 * flood fill over four neighbours splits room cells into separate rooms, and each room must fill
 * its bounding rectangle. A second fill from one room must reach every non-wall cell. Equal seeds
 * and parameters must give identical maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapGenerator;
using Xunit;

namespace DotRike.Tests.MapGeneratorTests
{
    public class RandomMapGeneratorTests
    {
        private static char[,] Generate(int width, int height, int rooms, int digging, int seed)
        {
            var param = new RandomMapParams
            {
                Scale = new Size(width, height),
                NumberOfRooms = rooms,
                DiggingRate = digging,
            };
            // Width goes into Size first, and the first test shows the grid is indexed [row,
            // column], so height is dimension 0.
            return new RandomMapGenerator().GenerateRandomMap(param, new Random(seed));
        }

        // Cells reachable from (r, c) through cells accepted by 'pass', stepping up, down, left and right.
        private static HashSet<(int, int)> Flood(char[,] map, int r, int c, Func<char, bool> pass)
        {
            // The start cell is marked before the loop, so it is never pushed twice.
            var seen = new HashSet<(int, int)> { (r, c) };
            var open = new Stack<(int, int)>();
            open.Push((r, c));
            while (open.Count > 0)
            {
                var (y, x) = open.Pop();
                foreach (var (dy, dx) in new[] { (-1, 0), (1, 0), (0, -1), (0, 1) })
                {
                    int ny = y + dy, nx = x + dx;
                    // Neighbours outside the grid are skipped, so cells on the map edge are
                    // handled without index errors.
                    if (ny < 0 || nx < 0 || ny >= map.GetLength(0) || nx >= map.GetLength(1)) continue;
                    // HashSet.Add returns false for a cell already seen, so one call both tests
                    // and marks it.
                    if (!pass(map[ny, nx]) || !seen.Add((ny, nx))) continue;
                    open.Push((ny, nx));
                }
            }
            return seen;
        }

        /// <summary>
        /// Scans in row-major order, so the first matching cell has the smallest row, then the
        /// smallest column.
        /// </summary>
        private static List<(int, int)> Cells(char[,] map, Func<char, bool> pred)
        {
            var cells = new List<(int, int)>();
            for (int y = 0; y < map.GetLength(0); y++)
                for (int x = 0; x < map.GetLength(1); x++)
                    if (pred(map[y, x])) cells.Add((y, x));
            return cells;
        }

        [Fact]
        public void RoomsLieInsideTheMapAndPassagesJoinThemAll()
        {
            const int rooms = 9;
            var map = Generate(60, 40, rooms, 3, 7);

            Assert.Equal(40, map.GetLength(0));
            Assert.Equal(60, map.GetLength(1));
            // Every cell must be a wall '#', a room floor '.' or a passage '+'.
            Assert.All(Cells(map, ch => true), cell => Assert.Contains(map[cell.Item1, cell.Item2], "#.+"));

            // Each room is a solid rectangle of '.' cells, no side shorter than the generator's minimum.
            var roomCells = Cells(map, ch => ch == '.');
            var left = new HashSet<(int, int)>(roomCells);
            var found = 0;
            while (left.Count > 0)
            {
                var start = left.First();
                // The fill only crosses '.', so a passage cell ends a room. Two rooms that touched
                // directly would count as one.
                var room = Flood(map, start.Item1, start.Item2, ch => ch == '.');
                left.ExceptWith(room);
                found++;
                int top = room.Min(p => p.Item1), bottom = room.Max(p => p.Item1);
                int l = room.Min(p => p.Item2), r = room.Max(p => p.Item2);
                Assert.True(bottom - top + 1 >= Const.MinLengthOfSide && r - l + 1 >= Const.MinLengthOfSide);
                // A room is solid only if its cell count equals its bounding box area. For
                // example, rows 2–5 and columns 3–8 give 4 × 6 = 24 cells.
                Assert.Equal((bottom - top + 1) * (r - l + 1), room.Count);
            }
            // Fewer rooms than requested are allowed, but at least two are expected.
            Assert.InRange(found, 2, rooms);

            // Every room and passage cell is reached from any room through passages.
            var walkable = Cells(map, ch => ch != '#');
            var reached = Flood(map, roomCells[0].Item1, roomCells[0].Item2, ch => ch != '#');
            // The fill crosses both '.' and '+'. If it reaches as many cells as there are non-wall
            // cells, every room and passage is connected.
            Assert.Equal(walkable.Count, reached.Count);
            Assert.Contains(walkable, cell => map[cell.Item1, cell.Item2] == '+');
        }

        [Fact]
        public void TheSameSeedGivesTheSameMap()
        {
            // xUnit compares the two-dimensional arrays element by element, so the maps must match
            // cell for cell.
            Assert.Equal(Generate(48, 32, 6, 1, 42), Generate(48, 32, 6, 1, 42));
        }
    }
}
