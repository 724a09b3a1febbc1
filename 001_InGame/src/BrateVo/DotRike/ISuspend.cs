using System;
using System.Reactive;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Tells when the application is paused or quit and when it comes back from a pause.
    /// </summary>
    public interface ISuspend
    {
        IObservable<Unit> PausedOrQuitted { get; }

        IObservable<Unit> ReturnFromSuspend { get; }
    }
}
