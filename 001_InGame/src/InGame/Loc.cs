global using Loc = BrateVo.DotRike.Vector2<int>;

using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// Grid rules of a dungeon cell: steps, neighbourhoods, distances and the cell's place on screen.
    /// </summary>
    public static class LocExtensions
    {
        /// <summary>
        /// The facing from this cell toward another, by the signs of the row and column offsets. Toward the
        /// cell itself it is South (facing the viewer).
        /// </summary>
        public static Dir Toward(this Loc fm, Loc to)
        {
            return fm == to ? Dir.South : (to - fm).ToDir();
        }

        public static Loc Forward(this Loc loc, Dir dir, int n = 1)
        {
            var delta = dir.Delta();
            return new Loc(loc.Row + delta.Row * n, loc.Col + delta.Col * n);
        }

        public static Loc Sign(this Loc loc)
        {
            return new Loc(Math.Sign(loc.Row), Math.Sign(loc.Col));
        }

        /// <summary>
        /// The 2x2 cells of a quad character anchored at its north-west cell.
        /// </summary>
        public static Loc[] Quad(this Loc loc)
        {
            return new[]
            {
                loc,
                new Loc(loc.Row, loc.Col + 1),
                new Loc(loc.Row + 1, loc.Col),
                new Loc(loc.Row + 1, loc.Col + 1),
            };
        }

        /// <summary>
        /// The cells a quad character anchored here faces: two ahead of a side, or the one cell off a corner.
        /// </summary>
        public static Loc[] FrontQuad(this Loc loc, Dir front)
        {
            var delta = front.Delta();
            var quad = loc.Quad();
            var best = quad.Max(e => e.Row * delta.Row + e.Col * delta.Col);
            return quad
                .Where(e => e.Row * delta.Row + e.Col * delta.Col == best)
                .Select(e => e.Forward(front))
                .ToArray();
        }

        /// <summary>
        /// The eight surrounding cells, clockwise from north.
        /// </summary>
        public static Loc[] Neighbors(this Loc loc)
        {
            return Dirs.All.Select(d => loc.Forward(d)).ToArray();
        }

        /// <summary>
        /// The four orthogonal neighbours.
        /// </summary>
        public static Loc[] NeighborsCross(this Loc loc)
        {
            return new[] { Dir.North, Dir.East, Dir.South, Dir.West }.Select(d => loc.Forward(d)).ToArray();
        }

        /// <summary>
        /// Ahead, then ahead-right and ahead-left.
        /// </summary>
        public static Loc[] Forwards3(this Loc loc, Dir front)
        {
            return new[] { front, front.Clockwise(), front.Anticlockwise() }.Select(d => loc.Forward(d)).ToArray();
        }

        public static Loc[] Forwards5(this Loc loc, Dir front)
        {
            return front.Forwards5().Select(d => loc.Forward(d)).ToArray();
        }

        public static Loc[] Forwards8(this Loc loc, Dir front)
        {
            return front.Forwards8().Select(d => loc.Forward(d)).ToArray();
        }

        public static Loc[] Forwards5AndBackward(this Loc loc, Dir front)
        {
            return front.Forwards5().Concat(new[] { front.Opposite() }).Select(d => loc.Forward(d)).ToArray();
        }

        /// <summary>
        /// The nearest of the given cells by squared distance; the first wins a tie.
        /// </summary>
        public static Loc NearestLoc(this Loc loc, IEnumerable<Loc> locs)
        {
            return locs.Aggregate((a, b) => loc.SquareDistance(b) < loc.SquareDistance(a) ? b : a);
        }

        public static int SquareDistance(this Loc a, Loc b)
        {
            var dr = a.Row - b.Row;
            var dc = a.Col - b.Col;
            return dr * dr + dc * dc;
        }

        /// <summary>
        /// Steps apart when diagonal steps are allowed.
        /// </summary>
        public static int ChebyshevDistance(this Loc a, Loc b)
        {
            return Math.Max(Math.Abs(a.Row - b.Row), Math.Abs(a.Col - b.Col));
        }

        public static int ManhattanDistance(this Loc a, Loc b)
        {
            return Math.Abs(a.Row - b.Row) + Math.Abs(a.Col - b.Col);
        }

        public static bool IsNeighbor(this Loc a, Loc b)
        {
            return a.ChebyshevDistance(b) == 1;
        }

        public static bool IsNeighborCross(this Loc a, Loc b)
        {
            return a.ManhattanDistance(b) == 1;
        }

        /// <summary>
        /// Whether the two cells differ in both row and column.
        /// </summary>
        public static bool IsDiagonal(this Loc a, Loc b)
        {
            return a.Row != b.Row && a.Col != b.Col;
        }

        /// <summary>
        /// Whether the two cells share a row or a column.
        /// </summary>
        public static bool IsLine(this Loc a, Loc b)
        {
            return a.Row == b.Row || a.Col == b.Col;
        }

        /// <summary>
        /// The world position of the cell: x eastward, y northward, one map chip per cell, and the z that
        /// draws later rows nearer the camera.
        /// </summary>
        public static Vector3 ToPosition(this Loc loc)
        {
            return new Vector3(loc.Col * Config.ActualMapChipSize, -loc.Row * Config.ActualMapChipSize, SSCharacter.CalcZ(loc));
        }
    }
}
