using System;

namespace WelneLio.Randoms
{
    /// <summary>
    /// Xorshift generator with 128 bits of state. The same seed gives the same sequence.
    /// </summary>
    public class XorshiftRandom : RandomBase
    {
        private uint _x;
        private uint _y;
        private uint _z;
        private uint _w;

        /// <summary>
        /// Seeded from the clock.
        /// </summary>
        public XorshiftRandom() : this((uint)Environment.TickCount ^ (uint)DateTime.Now.Ticks)
        {
        }

        public XorshiftRandom(uint seed)
        {
            // The usual initial words, with the seed mixed into the last three so that nearby
            // seeds start far apart. _x is non-zero, so the state is never all zero.
            _x = 123456789u;
            _y = 362436069u ^ seed;
            _z = 521288629u ^ (seed * 1812433253u + 1u);
            _w = 88675123u ^ (seed * 1566083941u + 2u);
            // The first outputs of a fresh state are poorly mixed, so they are dropped.
            for (var i = 0; i < 16; i++) NextUInt32();
        }

        public override int StateLength => 16;

        protected override uint NextUInt32()
        {
            var t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            _w = (_w ^ (_w >> 19)) ^ (t ^ (t >> 8));
            return _w;
        }

        public override void SaveState(byte[] buffer, int offset)
        {
            Write(buffer, offset, _x);
            Write(buffer, offset + 4, _y);
            Write(buffer, offset + 8, _z);
            Write(buffer, offset + 12, _w);
        }

        public override void LoadState(byte[] buffer, int offset)
        {
            _x = Read(buffer, offset);
            _y = Read(buffer, offset + 4);
            _z = Read(buffer, offset + 8);
            _w = Read(buffer, offset + 12);
        }

        private static void Write(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private static uint Read(byte[] buffer, int offset)
        {
            return buffer[offset] | (uint)buffer[offset + 1] << 8 | (uint)buffer[offset + 2] << 16 | (uint)buffer[offset + 3] << 24;
        }
    }
}
