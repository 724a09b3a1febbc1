/*
 * Border is a rectangle that compares and hashes by its Bounds alone, so separate instances with
 * equal bounds count as equal; it also lists the passages attached to it.
 */
using System;
using System.Collections.Generic;

namespace MapGenerator
{
    public class Border
    {
        public Rectangle Bounds { get; set; }
        public List<Passage> connectedPassages = new List<Passage>();

        public Border()
        {
            Bounds = new Rectangle();
        }

        /// <summary>
        /// A one-cell rectangle counts as horizontal, and one wider than a single cell in both
        /// directions throws.
        /// </summary>
        public bool IsHorizontal()
        {
            if (Bounds.Top == Bounds.Bottom)
                return true;
            if (Bounds.Left == Bounds.Right)
                return false;
            throw new Exception();
        }

        public override bool Equals(object obj)
        {
            return obj is Border border && Bounds.Equals(border.Bounds);
        }

        public override int GetHashCode()
        {
            return Bounds.GetHashCode();
        }
    }
}
