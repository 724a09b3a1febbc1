using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace GeneratedCommon.Tasks
{
    /// <summary>
    /// Continuations on tasks. The continuations run on the synchronization context of the caller
    /// (the main thread in the player), as an <c>await</c> would.
    /// </summary>
    public static class TaskExtensions
    {
        const ConfigureAwaitOptions Suppress = ConfigureAwaitOptions.ContinueOnCapturedContext | ConfigureAwaitOptions.SuppressThrowing;

        /// <summary>
        /// Lets the task run on its own; a fault is logged, a cancellation is not.
        /// </summary>
        public static void FireAndForget(this Task task)
        {
            task.ContinueWith(t =>
            {
                var exception = t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception;
                if (exception is OperationCanceledException) return;
                Debug.LogException(exception);
            }, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        #region OnSuccess: runs only when the task succeeded; a fault or a cancellation passes on

        public static async Task OnSuccess(this Task task, Action action)
        {
            await task;
            action();
        }

        /// <summary>
        /// As <see cref="OnSuccess(Task, Action)"/>, tied to <paramref name="context"/>: when the context
        /// is a Unity object destroyed by then, the action is skipped.
        /// </summary>
        public static async Task OnSuccess(this Task task, Action action, object context)
        {
            await task;
            if (context is UnityEngine.Object o && o == null) return;
            action();
        }

        public static async Task<TResult> OnSuccess<TResult>(this Task task, Func<TResult> func)
        {
            await task;
            return func();
        }

        public static async Task OnSuccess<T>(this Task<T> task, Action<T> action)
        {
            action(await task);
        }

        public static async Task<TResult> OnSuccess<T, TResult>(this Task<T> task, Func<T, TResult> func)
        {
            return func(await task);
        }

        public static async Task OnSuccessWithTask(this Task task, Func<Task> func)
        {
            await task;
            await func();
        }

        public static async Task<TResult> OnSuccessWithTask<TResult>(this Task task, Func<Task<TResult>> func)
        {
            await task;
            return await func();
        }

        public static async Task OnSuccessWithTask<T>(this Task<T> task, Func<T, Task> func)
        {
            await func(await task);
        }

        public static async Task<TResult> OnSuccessWithTask<T, TResult>(this Task<T> task, Func<T, Task<TResult>> func)
        {
            return await func(await task);
        }

        #endregion

        #region Then: runs however the task ended and is handed the task

        public static async Task Then(this Task task, Action<Task> action)
        {
            await task.ConfigureAwait(Suppress);
            action(task);
        }

        /// <summary>
        /// As <see cref="Then(Task, Action{Task})"/>, tied to <paramref name="context"/>: when the context is
        /// a Unity object destroyed by then, the action is skipped.
        /// </summary>
        public static async Task Then(this Task task, Action<Task> action, object context)
        {
            await task.ConfigureAwait(Suppress);
            if (context is UnityEngine.Object o && o == null) return;
            action(task);
        }

        public static async Task<TResult> Then<TResult>(this Task task, Func<Task, TResult> func)
        {
            await task.ConfigureAwait(Suppress);
            return func(task);
        }

        public static async Task Then(this Task task, Func<Task, Task> func)
        {
            await task.ConfigureAwait(Suppress);
            await func(task);
        }

        public static async Task Then<T>(this Task<T> task, Action<Task<T>> action)
        {
            await ((Task)task).ConfigureAwait(Suppress);
            action(task);
        }

        #endregion

        /// <summary>
        /// Hands the exception of a faulted task to <paramref name="action"/>; the task returned
        /// then completes, the fault handled. A cancellation passes on.
        /// </summary>
        public static async Task OnError(this Task task, Action<Exception> action)
        {
            await task.ConfigureAwait(Suppress);
            if (task.IsCanceled) await task;
            if (task.Exception == null) return;
            action(task.Exception.InnerExceptions.Count == 1 ? task.Exception.InnerException : task.Exception);
        }

        /// <summary>
        /// Throws the exception of a faulted task; a cancelled or finished task passes.
        /// </summary>
        public static void ThrowIfException(this Task task)
        {
            if (task.Exception == null) return;
            var exception = task.Exception.InnerExceptions.Count == 1 ? task.Exception.InnerException : task.Exception;
            ExceptionDispatchInfo.Capture(exception).Throw();
        }

        /// <summary>
        /// The first value that the source publishes after this call. When <paramref name="ct"/> is
        /// cancelled first, the task is cancelled, or completes with default when
        /// <paramref name="completeOnCancel"/> is set. A source that ends without a value cancels it.
        /// </summary>
        public static Task<T> ToFirstTask<T>(this IObservable<T> source, CancellationToken ct, bool completeOnCancel = false)
        {
            var tcs = new TaskCompletionSource<T>();
            if (ct.IsCancellationRequested)
            {
                if (completeOnCancel) tcs.TrySetResult(default(T));
                else tcs.TrySetCanceled(ct);
                return tcs.Task;
            }

            var subscription = source.Subscribe(new FirstObserver<T>(tcs));
            var registration = ct.Register(() =>
            {
                if (completeOnCancel) tcs.TrySetResult(default(T));
                else tcs.TrySetCanceled(ct);
            });
            tcs.Task.ContinueWith(_ =>
            {
                subscription.Dispose();
                registration.Dispose();
            }, TaskContinuationOptions.ExecuteSynchronously);
            return tcs.Task;
        }

        sealed class FirstObserver<T> : IObserver<T>
        {
            readonly TaskCompletionSource<T> _tcs;

            public FirstObserver(TaskCompletionSource<T> tcs)
            {
                _tcs = tcs;
            }

            public void OnNext(T value) => _tcs.TrySetResult(value);

            public void OnError(Exception error) => _tcs.TrySetException(error);

            public void OnCompleted() => _tcs.TrySetCanceled();
        }

        /// <summary>
        /// Cancels the completion source when the token is cancelled.
        /// </summary>
        public static CancellationTokenRegistration Register<T>(this CancellationToken token, TaskCompletionSource<T> tcs)
        {
            return token.Register(() => tcs.TrySetCanceled(token));
        }

        /// <summary>
        /// A source cancelled with either token.
        /// </summary>
        public static CancellationTokenSource Merge(this CancellationToken token, CancellationToken other)
        {
            return CancellationTokenSource.CreateLinkedTokenSource(token, other);
        }
    }
}
