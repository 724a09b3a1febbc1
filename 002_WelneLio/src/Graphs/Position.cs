/*
 * Immutable grid cell compared by value on X and Y, so it can key dictionaries and hash sets.
 */
using System;

namespace WelneLio.Graphs
{
    /// <summary>
    /// A cell of a grid graph.
    /// </summary>
    public readonly struct Position : IEquatable<Position>
    {
        public int X { get; }

        public int Y { get; }

        public Position(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(Position other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        /// <summary>
        /// X is multiplied by 397 before the XOR so that swapped coordinates differ: (1, 0) hashes
        /// to 397, (0, 1) to 1.
        /// </summary>
        public override int GetHashCode() => (X * 397) ^ Y;

        public static bool operator ==(Position a, Position b) => a.Equals(b);

        public static bool operator !=(Position a, Position b) => !a.Equals(b);

        public override string ToString() => $"({X}, {Y})";
    }
}
