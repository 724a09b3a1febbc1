using System;

namespace WelneLio.Timeline
{
    /// <summary>
    /// How often a timeline plays: a number of plays, a total playing time, or Forever. A timeline
    /// without one plays once.
    /// </summary>
    public class RepeatBehavior
    {
        public static readonly RepeatBehavior Forever = new RepeatBehavior();

        public static readonly RepeatBehavior Once = new RepeatBehavior(1);

        public bool HasCount { get; }

        public int Count { get; }

        public bool HasDuration { get; }

        public TimeSpan Duration { get; }

        private RepeatBehavior()
        {
        }

        public RepeatBehavior(int count)
        {
            if (count < 1) throw new ArgumentOutOfRangeException(nameof(count));
            HasCount = true;
            Count = count;
        }

        public RepeatBehavior(TimeSpan duration)
        {
            HasDuration = true;
            Duration = duration;
        }
    }
}
