/*
 * Owns one SSStairs sprite: Visible reads and writes its visibility, and disposing the wrapper
 * disposes the sprite.
 */
using System;
using UnityEngine;

namespace InGame
{
    public class FieldStairs : IDisposable
    {
        SSStairs _ssStairs;

        public bool Visible
        {
            get { return _ssStairs.Visible; }
            set { _ssStairs.Visible = value; }
        }

        public FieldStairs(SSStairs ssStairs)
        {
            _ssStairs = ssStairs;
        }

        public void Dispose()
        {
            _ssStairs.Dispose();
        }
    }
}
