/*
 * Returned by an interval updater to adjust its loop. A non-null Interval or ErrorHandling
 * replaces the current value and null keeps it. IsFinished ends the loop.
 */
using System;

namespace WelneLio.Timer
{
    public class IntervalUpdateOptions
    {
        /// <summary>
        /// Shared instance that changes nothing and only ends the loop.
        /// </summary>
        public static readonly IntervalUpdateOptions Finished = new IntervalUpdateOptions(null, null, true);

        public TimeSpan? Interval { get; set; }

        public ErrorHandlingMethod? ErrorHandling { get; }

        public bool IsFinished { get; }

        public IntervalUpdateOptions(TimeSpan? interval = null, ErrorHandlingMethod? errorHandling = null, bool isFinished = false)
        {
            Interval = interval;
            ErrorHandling = errorHandling;
            IsFinished = isFinished;
        }
    }
}
