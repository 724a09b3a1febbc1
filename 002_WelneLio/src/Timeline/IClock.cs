using System;

namespace WelneLio.Timeline
{
    /// <summary>
    /// Time source of a timeline. Only differences between readings matter.
    /// </summary>
    public interface IClock
    {
        TimeSpan CurrentTime { get; }
    }
}
