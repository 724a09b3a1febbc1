using System;
using System.Linq;
using System.Threading.Tasks;

namespace SystemAsync
{
    public static class AsyncExtensions
    {
        /// <summary>
        /// True when the task was cancelled, or failed only with cancellations (also inside
        /// aggregated exceptions).
        /// </summary>
        public static bool IsCanceledRecursively(this Task task)
        {
            if (task.IsCanceled) return true;
            if (!task.IsFaulted) return false;
            return IsCancellation(task.Exception);
        }

        static bool IsCancellation(Exception exception)
        {
            if (exception is OperationCanceledException) return true;
            var aggregate = exception as AggregateException;
            return aggregate != null && aggregate.InnerExceptions.Count > 0 && aggregate.InnerExceptions.All(IsCancellation);
        }
    }
}
