/*
 * Passage is a rectangle compared by its Bounds alone, with an orientation test and a way to draw
 * itself into a character grid.
 */
using System;

namespace MapGenerator
{
    public class Passage
    {
        public Rectangle Bounds { get; set; }

        public Passage()
        {
            Bounds = new Rectangle();
        }

        public bool IsHorizontal()
        {
            if (Bounds.Top == Bounds.Bottom)
                return true;
            if (Bounds.Left == Bounds.Right)
                return false;
            throw new Exception();
        }

        /// <summary>
        /// Marks every cell of Bounds, both edges included, with '+'; the grid is indexed [row,
        /// column], so Top and Bottom pick rows.
        /// </summary>
        public void Fill(char[,] g)
        {
            for (var y = Bounds.Top; y <= Bounds.Bottom; ++y)
                for (var x = Bounds.Left; x <= Bounds.Right; ++x)
                    g[y, x] = '+';
        }

        public override bool Equals(object obj)
        {
            return obj is Passage passage && Bounds.Equals(passage.Bounds);
        }

        public override int GetHashCode()
        {
            return Bounds.GetHashCode();
        }
    }
}
