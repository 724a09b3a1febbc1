using System;
using System.Collections.Generic;

namespace WelneLio.Graphs
{
    /// <summary>
    /// Shortest paths on a grid where a step goes to any of the eight neighbouring cells and costs
    /// one. The map says which steps can be taken. Ties are broken in a fixed order, so the same map
    /// always gives the same path.
    /// </summary>
    public class AStarPathFinder
    {
        public interface IMap
        {
            int Width { get; }

            int Height { get; }

            MoveTargetType CanMove(Position from, Position to);
        }

        public enum MoveTargetType
        {
            /// <summary>The step can be taken.</summary>
            CanMove,

            /// <summary>This step cannot be taken, but the target cell may be reached another way.</summary>
            RoadBlock,

            /// <summary>The target cell cannot be entered at all.</summary>
            Block,
        }

        private static readonly (int X, int Y)[] Steps =
        {
            (0, -1), (1, 0), (0, 1), (-1, 0), (1, -1), (1, 1), (-1, 1), (-1, -1),
        };

        /// <summary>
        /// The path from goal back to start, both included, or null when the goal cannot be
        /// reached. A start equal to the goal gives just that cell.
        /// </summary>
        public Position[] GetReversalPath(Position start, Position goal, IMap map)
        {
            if (!IsInside(start, map) || !IsInside(goal, map)) return null;

            var cameFrom = new Dictionary<Position, Position>();
            var cost = new Dictionary<Position, int> { [start] = 0 };
            var closed = new HashSet<Position>();
            var blocked = new HashSet<Position>();
            // Ordered by estimated total, then by the estimate left, then by insertion order.
            var open = new SortedSet<(int F, int H, long Order, Position P)>(Comparer<(int F, int H, long Order, Position P)>.Create((a, b) =>
            {
                var c = a.F.CompareTo(b.F);
                if (c != 0) return c;
                c = a.H.CompareTo(b.H);
                return c != 0 ? c : a.Order.CompareTo(b.Order);
            }));
            long order = 0;
            open.Add((Estimate(start, goal), Estimate(start, goal), order++, start));

            while (open.Count > 0)
            {
                var current = open.Min;
                open.Remove(current);
                var p = current.P;
                if (closed.Contains(p)) continue;
                if (p == goal) return BuildPath(cameFrom, start, goal);
                closed.Add(p);

                foreach (var (dx, dy) in Steps)
                {
                    var next = new Position(p.X + dx, p.Y + dy);
                    if (!IsInside(next, map) || closed.Contains(next) || blocked.Contains(next)) continue;

                    var move = map.CanMove(p, next);
                    if (move == MoveTargetType.Block)
                    {
                        blocked.Add(next);
                        continue;
                    }
                    if (move == MoveTargetType.RoadBlock) continue;

                    var nextCost = cost[p] + 1;
                    if (cost.TryGetValue(next, out var known) && known <= nextCost) continue;

                    cost[next] = nextCost;
                    cameFrom[next] = p;
                    var h = Estimate(next, goal);
                    open.Add((nextCost + h, h, order++, next));
                }
            }
            return null;
        }

        private static bool IsInside(Position p, IMap map)
        {
            return p.X >= 0 && p.Y >= 0 && p.X < map.Width && p.Y < map.Height;
        }

        /// <summary>
        /// Steps left if nothing were in the way: diagonal steps make it the larger of the two
        /// distances.
        /// </summary>
        private static int Estimate(Position a, Position b)
        {
            return Math.Max(Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        }

        private static Position[] BuildPath(Dictionary<Position, Position> cameFrom, Position start, Position goal)
        {
            var path = new List<Position> { goal };
            var p = goal;
            while (p != start)
            {
                p = cameFrom[p];
                path.Add(p);
            }
            return path.ToArray();
        }
    }
}
