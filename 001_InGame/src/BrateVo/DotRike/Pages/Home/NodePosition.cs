using System;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Home
{
    /// <summary>
    /// A cell of the home screen's diamond grid: X and Y run along the two diagonals, Z is the height
    /// step. default(NodePosition) is the cell (0, 0, 0).
    /// </summary>
    public struct NodePosition : IEquatable<NodePosition>
    {
        // One step along a diagonal moves 80 px sideways and 40 px up, as between the home page's walk nodes.
        const float StepX = 80f;
        const float StepY = 40f;

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }

        public NodePosition(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The cell's position on screen, relative to the origin cell's position.
        /// </summary>
        public Vector3 ToVector(Vector3 origin)
        {
            return origin + new Vector3((X - Y) * StepX, (X + Y + Z) * StepY, 0f);
        }

        public static NodePosition operator +(NodePosition a, NodePosition b)
        {
            return new NodePosition(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static bool operator ==(NodePosition a, NodePosition b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(NodePosition a, NodePosition b)
        {
            return !a.Equals(b);
        }

        public bool Equals(NodePosition other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is NodePosition other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }
    }
}
