/*
 * Room and Edge describe a map graph. Each Room is a rectangle drawn as '.' cells that tracks its
 * adjacent and connected borders and passages. Each Edge joins two rooms through passages and the
 * border between them. Rooms and edges compare by value rather than by instance.
 */
using System;
using System.Collections.Generic;

namespace MapGenerator
{
    //Room,Border,Passage
    //――+５６７+――
    //  ↑
    //――４......８――
    //  ↑
    //――３......９――
    //  ↑
    //――２...@..十――
    //  ↑
    //――１......十一――
    //  ↑
    //――＋＋↓↓↓＋＋――
    public class Room
    {
        public Rectangle Bounds { get; set; }
        public List<Border> adjacentBorders = new List<Border>();
        public List<Border> connectedBorders = new List<Border>();
        public List<Passage> connectedPassages = new List<Passage>();
        public Room() { Bounds = new Rectangle(); }
        public void Fill(char[,] g)
        {
            for (var y = Bounds.Top; y <= Bounds.Bottom; ++y)
                for (var x = Bounds.Left; x <= Bounds.Right; ++x)
                    g[y, x] = '.';
        }

        public override bool Equals(object obj)
        {
            return obj is Room room && Bounds.Equals(room.Bounds);
        }

        public override int GetHashCode()
        {
            return Bounds.GetHashCode();
        }
    }


    public class Edge
    {
        public Room prevNode;
        public Room nextNode;
        public Passage prevPassage;
        public Passage nextPassage;
        public Passage connectingPassage;
        public Border border;

        /// <summary>
        /// Direction does not matter here, and rooms are compared by reference, not by Bounds.
        /// </summary>
        public bool IsEquivalentTo(Edge other)
        {
            if ((prevNode == other.prevNode && nextNode == other.nextNode)
                || (prevNode == other.nextNode && nextNode == other.prevNode))
                return true;
            return false;
        }

        /// <summary>
        /// Unlike IsEquivalentTo, Equals is directional and uses Room.Equals, so a reversed edge is
        /// not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Edge edge && prevNode.Equals(edge.prevNode) && nextNode.Equals(edge.nextNode);
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so an edge and its reverse share a hash code even though Equals
            // tells them apart.
            return prevNode.GetHashCode() ^ nextNode.GetHashCode();
        }
    }
}
