using System;
using System.Numerics;
using WelneLio.Graphs;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A grid position or offset, row first as the map arrays are indexed (<c>map[Row, Col]</c>). Rows grow
    /// southward and columns eastward. The dungeon names <c>Vector2&lt;int&gt;</c> <c>Loc</c>.
    /// </summary>
    public struct Vector2<T> : IEquatable<Vector2<T>> where T : struct, INumber<T>
    {
        public T Row;
        public T Col;

        public static Vector2<T> Zero => default(Vector2<T>);

        public Vector2(T row, T col)
        {
            Row = row;
            Col = col;
        }

        /// <summary>
        /// The inverse of <see cref="ToInterruptionData"/>.
        /// </summary>
        public static Vector2<T> From(int packed)
        {
            return new Vector2<T>(T.CreateChecked(packed >> 16), T.CreateChecked(packed & 0xFFFF));
        }

        /// <summary>
        /// Packs the row into the high and the column into the low 16 bits. Cell (0, 0) lies in the map's wall
        /// margin, so 0 can stand for "no position".
        /// </summary>
        public int ToInterruptionData()
        {
            return (int.CreateChecked(Row) << 16) | (int.CreateChecked(Col) & 0xFFFF);
        }

        /// <summary>
        /// A path finder node: x is the column, y the row.
        /// </summary>
        public static Vector2<T> FromGraphPosition(Position position)
        {
            return new Vector2<T>(T.CreateChecked(position.Y), T.CreateChecked(position.X));
        }

        public Position ToGraphPosition()
        {
            return new Position(int.CreateChecked(Col), int.CreateChecked(Row));
        }

        public static Vector2<T> operator +(Vector2<T> a, Vector2<T> b)
        {
            return new Vector2<T>(a.Row + b.Row, a.Col + b.Col);
        }

        public static Vector2<T> operator -(Vector2<T> a, Vector2<T> b)
        {
            return new Vector2<T>(a.Row - b.Row, a.Col - b.Col);
        }

        public static bool operator ==(Vector2<T> a, Vector2<T> b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Vector2<T> a, Vector2<T> b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Vector2<T> other)
        {
            return Row == other.Row && Col == other.Col;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2<T> other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Row, Col);
        }

        public override string ToString()
        {
            return "(" + Row + ", " + Col + ")";
        }
    }
}
