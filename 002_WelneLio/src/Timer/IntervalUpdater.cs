/*
 * Runs an updater again and again in an async loop that nobody awaits, pausing Interval between
 * runs. The IDisposable returned cancels the loop. Each run may return options that change the
 * interval or the error handling, or that end the loop. The synchronous Func and Action overloads
 * wrap the updater and feed the same UpdateLoop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using SystemAsync;

namespace WelneLio.Timer
{
    public static class IntervalUpdater
    {
        /// <summary>
        /// Used when the options give no Interval.
        /// </summary>
        private static readonly TimeSpan DefaultInterval = TimeSpan.FromSeconds(1);

        public static IDisposable Start(IntervalUpdateOptions options, AsyncFunc<IntervalUpdateOptions> updater, bool isUpdatingFirst = true)
        {
            var interval = options.Interval ?? DefaultInterval;
            // Without a value this falls back to the enum's zero member.
            var errorHandlingMethod = options.ErrorHandling ?? default(ErrorHandlingMethod);
            return Start(interval, errorHandlingMethod, updater, isUpdatingFirst);
        }

        public static IDisposable Start(TimeSpan interval, ErrorHandlingMethod errorHandlingMethod, AsyncFunc<IntervalUpdateOptions> updater, bool isUpdatingFirst = true)
        {
            var cts = new CancellationTokenSource();
            // The loop is not awaited, so the caller gets only a handle that cancels the token.
            UpdateLoop(interval, errorHandlingMethod, updater, isUpdatingFirst, cts.Token).FireAndForget();
            return System.Reactive.Disposables.Disposable.Create(cts.Cancel);
        }

        private static async Task UpdateLoop(TimeSpan interval, ErrorHandlingMethod errorHandlingMethod, AsyncFunc<IntervalUpdateOptions> updater, bool isUpdatingFirst, CancellationToken ct)
        {
            // When isUpdatingFirst is false, the first run waits one interval. Cancelling during
            // that wait throws out of the loop.
            if (!isUpdatingFirst) await Task.Delay((int)interval.TotalMilliseconds, ct);

            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var result = await updater(ct);
                    if(result != null)
                    {
                        // A null result keeps the current interval and error handling.
                        interval = result.Interval ?? interval;
                        errorHandlingMethod = result.ErrorHandling ?? errorHandlingMethod;
                        if (result.IsFinished) break;
                    }

                }
                catch
                {
                    // End rethrows, which ends the loop. Retry calls the updater again at once,
                    // without the delay. Ignore, and any other value, falls through to the usual
                    // delay.
                    switch (errorHandlingMethod)
                    {
                        case ErrorHandlingMethod.End: throw;
                        case ErrorHandlingMethod.Retry: continue;
                        case ErrorHandlingMethod.Ignore:
                        default:
                            // No action.
                            break;
                    }
                }

                // The delay is not given the token, so a cancel takes effect only once the wait
                // ends. The throw on the next line then ends the loop. The interval is cut to
                // whole milliseconds.
                await Task.Delay((int)interval.TotalMilliseconds);
                ct.ThrowIfCancellationRequested();
            }
        }

        public static IDisposable Start(Func<IntervalUpdateOptions> updater, TimeSpan interval, ErrorHandlingMethod errorHandlingMethod = ErrorHandlingMethod.Ignore, bool isUpdatingFirst = true)
        {
            var cts = new CancellationTokenSource();
            // The wrapped synchronous updater never sees the token.
            UpdateLoop(interval, errorHandlingMethod, _ => UpdateSync(updater), isUpdatingFirst, cts.Token).FireAndForget();
            return System.Reactive.Disposables.Disposable.Create(cts.Cancel);
        }

        /// <summary>
        /// With no await inside, this runs the updater at once. An exception is stored in the
        /// returned task and surfaces at the await in UpdateLoop, where the catch handles it.
        /// </summary>
        private static async Task<IntervalUpdateOptions> UpdateSync(Func<IntervalUpdateOptions> updater)
        {
            return updater();
        }

        /// <summary>
        /// Returns null each time, so the interval and error handling never change after the start.
        /// </summary>
        public static IDisposable Start(Action updater, TimeSpan interval, ErrorHandlingMethod errorHandlingMethod = ErrorHandlingMethod.Ignore, bool isUpdatingFirst = true) => Start(() =>
        {
            updater(); 
            return null;
        }, interval, errorHandlingMethod, isUpdatingFirst);
    }
}
