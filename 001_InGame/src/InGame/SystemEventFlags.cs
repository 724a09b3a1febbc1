using System;

namespace InGame
{
    /// <summary>
    /// The turn-end events already queued this turn.
    /// </summary>
    [Flags]
    public enum SystemEventFlags
    {
        None = 0,
        PersistentPoison = 1 << 0,
        Squall = 1 << 1,
        Guardian = 1 << 2,
    }
}
