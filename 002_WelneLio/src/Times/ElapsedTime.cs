using System;

namespace WelneLio.Times
{
    /// <summary>
    /// Time since a timekeeper started. Two of them subtract to the span between them.
    /// </summary>
    public readonly struct ElapsedTime
    {
        public TimeSpan Value { get; }

        public ElapsedTime(TimeSpan value)
        {
            Value = value;
        }

        public static TimeSpan operator -(ElapsedTime a, ElapsedTime b) => a.Value - b.Value;
    }
}
