/*
 * Extension methods for the eight-way Dir enum. Clockwise and Anticlockwise step one eighth-turn
 * per iteration. Left, Right, their diagonal variants, and the Forwards5/Forwards8 search orders
 * are all built from these steps, while Opposite, Delta and ToVector2 are direct lookups. Delta
 * and ToVector2 use different axis layouts: Delta changes its first component for north/south,
 * while ToVector2 is x-right, y-down. Offsets from one should not be mixed with the other.
 */
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    public static class DirExtensions
    {
        /// <summary>
        /// <para>指定した方向から時計回りにn回ずらした向きを返す。</para>
        /// </summary>
        /// <param name="dir">方向</param>
        /// <param name="n">ずらす回数 省略した場合は1になります。</param>
        public static Dir Clockwise(this Dir dir, int n = 1)
        {
            var workDir = dir;
            // Runs n single steps, so n of 0 or less returns dir unchanged and n = 8 comes back to
            // the start. A value outside the eight cases is left unchanged by every step.
            for (var i = 0; i < n; i++)
            {
                switch (workDir)
                {
                    case Dir.North:
                        workDir = Dir.NorthEast;
                        break;
                    case Dir.NorthEast:
                        workDir = Dir.East;
                        break;
                    case Dir.East:
                        workDir = Dir.SouthEast;
                        break;
                    case Dir.SouthEast:
                        workDir = Dir.South;
                        break;
                    case Dir.South:
                        workDir = Dir.SouthWest;
                        break;
                    case Dir.SouthWest:
                        workDir = Dir.West;
                        break;
                    case Dir.West:
                        workDir = Dir.NorthWest;
                        break;
                    case Dir.NorthWest:
                        workDir = Dir.North;
                        break;
                }
            }
            return workDir;
        }

        /// <summary>
        /// <para>指定した方向から反時計回りにn回ずらした向きを返す。</para>
        /// </summary>
        /// <param name="dir">方向</param>
        /// <param name="n">ずらす回数 省略した場合は1になります。</param>
        public static Dir Anticlockwise(this Dir dir, int n = 1)
        {
            var workDir = dir;
            // Mirrors Clockwise step for step. Anticlockwise(d, k) undoes Clockwise(d, k) for any
            // of the eight directions.
            for (var i = 0; i < n; i++)
            {
                switch (workDir)
                {
                    case Dir.North:
                        workDir = Dir.NorthWest;
                        break;
                    case Dir.NorthWest:
                        workDir = Dir.West;
                        break;
                    case Dir.West:
                        workDir = Dir.SouthWest;
                        break;
                    case Dir.SouthWest:
                        workDir = Dir.South;
                        break;
                    case Dir.South:
                        workDir = Dir.SouthEast;
                        break;
                    case Dir.SouthEast:
                        workDir = Dir.East;
                        break;
                    case Dir.East:
                        workDir = Dir.NorthEast;
                        break;
                    case Dir.NorthEast:
                        workDir = Dir.North;
                        break;
                }
            }

            return workDir;
        }

        public static Dir Opposite(this Dir dir)
        {
            switch (dir)
            {
                case Dir.North:
                    return Dir.South;
                case Dir.NorthEast:
                    return Dir.SouthWest;
                case Dir.East:
                    return Dir.West;
                case Dir.SouthEast:
                    return Dir.NorthWest;
                case Dir.South:
                    return Dir.North;
                case Dir.SouthWest:
                    return Dir.NorthEast;
                case Dir.West:
                    return Dir.East;
                case Dir.NorthWest:
                    return Dir.SouthEast;
            }

            // Reached only for a value outside the eight listed directions, which then maps to
            // South.
            return Dir.South;
        }

        /// <summary>
        /// 左方向を返す
        /// </summary>
        public static Dir Left(this Dir dir)
        {
            // Two eighth-turns make a quarter turn, so North's left is West.
            return dir.Anticlockwise(2);
        }


        /// <summary>
        /// 斜め左方向を返す
        /// </summary>
        public static Dir DiagonallyLeft(this Dir dir)
        {
            return dir.Anticlockwise();
        }

        /// <summary>
        /// 右方向を返す
        /// </summary>
        public static Dir Right(this Dir dir)
        {
            // Two eighth-turns clockwise, so North's right is East.
            return dir.Clockwise(2);
        }

        /// <summary>
        /// 斜め右方向を返す
        /// </summary>
        public static Dir DiagonallyRight(this Dir dir)
        {
            return dir.Clockwise();
        }

        /// <summary>
        /// 指定した方向が斜め方向かどうかを返す
        /// </summary>
        public static bool IsDiagonal(this Dir dir)
        {
            return (dir == Dir.NorthEast
                    || dir == Dir.SouthEast
                    || dir == Dir.SouthWest
                    || dir == Dir.NorthWest);
        }

        /// <summary>
        /// 指定した方向を足すとどの位置になるか
        /// </summary>
        public static Loc Delta(this Dir dir)
        {
            // Both components stay 0 if the switch falls through to default.
            var fx = 0;
            var fy = 0;
            switch (dir)
            {
                // North decreases the first component and East increases the second, so the first
                // component behaves like a row index and the second like a column index.
                case Dir.North:
                    fx = -1;
                    fy = 0;
                    break;
                case Dir.NorthEast:
                    fx = -1;
                    fy = 1;
                    break;
                case Dir.East:
                    fx = 0;
                    fy = 1;
                    break;
                case Dir.SouthEast:
                    fx = 1;
                    fy = 1;
                    break;
                case Dir.South:
                    fx = 1;
                    fy = 0;
                    break;
                case Dir.SouthWest:
                    fx = 1;
                    fy = -1;
                    break;
                case Dir.West:
                    fx = 0;
                    fy = -1;
                    break;
                case Dir.NorthWest:
                    fx = -1;
                    fy = -1;
                    break;
                default:
                    Assert.IsTrue(false);
                    break;
            }

            return new Loc(fx, fy);
        }

        /// <summary>
        /// Orders directions from most to least forward: front, then the two diagonals, then the
        /// two sides. Callers that take the first usable entry prefer going straight.
        /// </summary>
        public static Dir[] Forwards5(this Dir front)
        {
            return new[]
            {
                front, Clockwise(front), Anticlockwise(front), Clockwise(front, 2),
                Anticlockwise(front, 2)
            };
        }

        /// <summary>
        /// Extends Forwards5 with the two rear diagonals and finally the opposite direction, so all
        /// eight directions appear exactly once with the front first.
        /// </summary>
        public static Dir[] Forwards8(this Dir front)
        {
            return new[]
            {
                front, Clockwise(front), Anticlockwise(front), Clockwise(front, 2),
                Anticlockwise(front, 2), Clockwise(front, 3), Anticlockwise(front, 3),
                Opposite(front)
            };
        }

        public static Vector2Int ToVector2(this Dir dir)
        {
            switch (dir)
            {
                // Unlike Delta, x is horizontal and negative y is north.
                case Dir.North:
                    return new Vector2Int(0, -1);
                case Dir.NorthEast:
                    return new Vector2Int(1, -1);
                case Dir.East:
                    return new Vector2Int(1, 0);
                case Dir.SouthEast:
                    return new Vector2Int(1, 1);
                case Dir.South:
                    return new Vector2Int(0, 1);
                case Dir.SouthWest:
                    return new Vector2Int(-1, 1);
                case Dir.West:
                    return new Vector2Int(-1, 0);
                case Dir.NorthWest:
                    return new Vector2Int(-1, -1);
                default:
                    // Any value outside the eight directions maps to the North vector.
                    return new Vector2Int(0, -1);
            }
        }
    }
}
