using System;

namespace WelneLio.Randoms
{
    /// <summary>
    /// A pseudo-random generator whose whole state can be saved and loaded, so a run that is
    /// resumed or replayed draws the same numbers again.
    /// </summary>
    public abstract class RandomBase
    {
        /// <summary>
        /// Bytes of state written by SaveState and read by LoadState.
        /// </summary>
        public abstract int StateLength { get; }

        public abstract void SaveState(byte[] buffer, int offset);

        public abstract void LoadState(byte[] buffer, int offset);

        /// <summary>
        /// The next 32 random bits.
        /// </summary>
        protected abstract uint NextUInt32();

        /// <summary>
        /// A number from 0 up to but not including 1.
        /// </summary>
        public double NextDouble()
        {
            return NextUInt32() / 4294967296.0;
        }

        /// <summary>
        /// A number from 0 up to but not including maxValue; 0 when maxValue is 0.
        /// </summary>
        public int Next(int maxValue)
        {
            if (maxValue < 0) throw new ArgumentOutOfRangeException(nameof(maxValue));
            return (int)(NextDouble() * maxValue);
        }

        /// <summary>
        /// A number from minValue up to but not including maxValue; minValue when they are equal.
        /// </summary>
        public int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue) throw new ArgumentOutOfRangeException(nameof(minValue));
            return minValue + (int)(NextDouble() * ((long)maxValue - minValue));
        }
    }
}
