/*
 * A clock's start moment and the time elapsed since it.
 */
using System;

namespace WelneLio.Times
{
    public interface ITimekeeper
    {
        ElapsedTime Elapsed { get; }

        DateTimeOffset StartTime { get; }
    }
}
