using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Shows the loading screen while a piece of work runs.
    /// </summary>
    public interface ILoading
    {
        /// <summary>
        /// Runs the work with the loading screen up and returns the task the work gave, so a
        /// typed task can be cast back by the caller.
        /// </summary>
        Task LoadingOn(Func<CancellationToken, Task> work, CancellationToken ct = default(CancellationToken));
    }
}
