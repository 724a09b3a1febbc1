using System;
using System.Diagnostics;

namespace WelneLio.Times
{
    /// <summary>
    /// Wall-clock timekeeper: Elapsed is read from a stopwatch started in the constructor.
    /// </summary>
    public class SimpleTimekeeper : ITimekeeper
    {
        private readonly Stopwatch _stopwatch;

        public SimpleTimekeeper()
        {
            StartTime = DateTimeOffset.Now;
            _stopwatch = Stopwatch.StartNew();
        }

        public ElapsedTime Elapsed => new ElapsedTime(_stopwatch.Elapsed);

        public DateTimeOffset StartTime { get; }
    }
}
