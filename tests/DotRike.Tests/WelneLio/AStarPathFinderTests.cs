/*
 * Tests of AStarPathFinder on character grids. GridMap answers IMap queries from its rows,
 * treating '#' as a wall and refusing diagonal moves that cut a wall corner. GetReversalPath
 * returns the cells from goal back to start, or null when the goal is unreachable. AssertWalkable
 * checks that each pair of neighbouring cells is one king-move apart and that the map allows
 * moving from the start side towards the goal.
 */
using System;
using System.Linq;
using WelneLio.Graphs;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class AStarPathFinderTests
    {
        /// <summary>
        /// '#' cells are walls; a diagonal step may not cut the corner of a wall.
        /// </summary>
        private class GridMap : AStarPathFinder.IMap
        {
            private readonly string[] _rows;

            public GridMap(params string[] rows)
            {
                _rows = rows;
            }

            public int Width => _rows[0].Length;

            public int Height => _rows.Length;

            /// <summary>
            /// Rows are indexed by Y first, then by character position X.
            /// </summary>
            public bool IsWall(Position p) => _rows[p.Y][p.X] == '#';

            public AStarPathFinder.MoveTargetType CanMove(Position from, Position to)
            {
                if (IsWall(to)) return AStarPathFinder.MoveTargetType.Block;
                // A diagonal step is refused when either cell sharing a side with both ends is a
                // wall. That case returns RoadBlock, kept apart from Block, which means the target
                // itself is a wall.
                if (from.X != to.X && from.Y != to.Y && (IsWall(new Position(to.X, from.Y)) || IsWall(new Position(from.X, to.Y))))
                {
                    return AStarPathFinder.MoveTargetType.RoadBlock;
                }
                return AStarPathFinder.MoveTargetType.CanMove;
            }

            public Position Find(char c)
            {
                for (var y = 0; y < Height; y++)
                {
                    var x = _rows[y].IndexOf(c);
                    if (x >= 0) return new Position(x, y);
                }
                // Asking for a character that is not on the grid throws instead of returning a
                // position.
                throw new ArgumentException(c.ToString());
            }
        }

        private static void AssertWalkable(GridMap map, Position[] path)
        {
            for (var i = path.Length - 1; i > 0; i--)
            {
                // The larger of the X and Y differences must be exactly 1, so each step is to one
                // of the eight neighbours.
                Assert.True(Math.Max(Math.Abs(path[i].X - path[i - 1].X), Math.Abs(path[i].Y - path[i - 1].Y)) == 1);
                // path[i] is nearer the start than path[i - 1] because the path is reversed, so
                // the move is checked in walking order.
                Assert.Equal(AStarPathFinder.MoveTargetType.CanMove, map.CanMove(path[i], path[i - 1]));
            }
        }

        [Fact]
        public void FindsTheShortestPathAroundWalls()
        {
            var map = new GridMap(
                "#########",
                "#S..#...#",
                "#...#.#.#",
                "#.###.#G#",
                "#.....#.#",
                "#########");
            var start = map.Find('S');
            var goal = map.Find('G');

            var path = new AStarPathFinder().GetReversalPath(start, goal, map);

            Assert.NotNull(path);
            Assert.Equal(goal, path[0]);
            Assert.Equal(start, path[path.Length - 1]);
            AssertWalkable(map, path);
            // S down to the bottom row, through the gap, up column 5, across the top, down to G:
            // 14 steps, since the wall corners forbid the diagonal short cuts.
            Assert.Equal(15, path.Length);
        }

        [Fact]
        public void ReportsNoPathWhenTheGoalIsWalledIn()
        {
            var map = new GridMap(
                "S..#...",
                "...#.G.",
                "...#...");

            Assert.Null(new AStarPathFinder().GetReversalPath(map.Find('S'), map.Find('G'), map));
            // Here the goal (3, 1) is itself a wall cell, which also yields null.
            Assert.Null(new AStarPathFinder().GetReversalPath(map.Find('S'), new Position(3, 1), map));
        }

        [Fact]
        public void AStartOnTheGoalIsAPathOfOneCell()
        {
            var map = new GridMap("S..");

            // When start equals goal, the result is a one-element array holding that cell.
            Assert.Equal(new[] { map.Find('S') }, new AStarPathFinder().GetReversalPath(map.Find('S'), map.Find('S'), map));
        }
    }
}
