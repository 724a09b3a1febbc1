using System;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The device's local notifications: one is scheduled or cancelled by its fire time.
    /// </summary>
    public interface ILocalNotification
    {
        void BadgeClear();

        void Cancel(DateTimeOffset fireDate);

        void Schedule(DateTimeOffset fireDate, string message);
    }
}
