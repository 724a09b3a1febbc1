using System;

namespace WelneLio.Timeline
{
    /// <summary>
    /// Length of one play of a timeline, given in milliseconds.
    /// </summary>
    public struct Duration
    {
        public TimeSpan TimeSpan { get; }

        public Duration(int milliseconds)
        {
            TimeSpan = TimeSpan.FromMilliseconds(milliseconds);
        }
    }
}
