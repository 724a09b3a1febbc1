using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace WelneLio
{
    /// <summary>
    /// Runs Unity coroutines on a hidden host behaviour and hands them out as tasks. The task
    /// completes when the iterator ends, faults with what the iterator throws, and is cancelled by
    /// the token or when the owner object is destroyed. Delays count engine frames and time.
    /// </summary>
    public static class TaskHelper
    {
        public static Task StartCoroutine(IEnumerator iterator) => StartCoroutine(iterator, CancellationToken.None, null);

        public static Task StartCoroutine(IEnumerator iterator, GameObject owner) => StartCoroutine(iterator, CancellationToken.None, owner);

        public static Task StartCoroutine(IEnumerator iterator, CancellationToken ct) => StartCoroutine(iterator, ct, null);

        public static Task StartCoroutine(IEnumerator iterator, CancellationToken ct, GameObject owner)
        {
            var tcs = new TaskCompletionSource<object>();
            Run(iterator, ct, owner, tcs, () => null);
            return tcs.Task;
        }

        /// <summary>
        /// The iterator gets a callback that sets the result; the task completes with the last
        /// value set when the iterator ends, or default(T) when none was set.
        /// </summary>
        public static Task<T> StartCoroutine<T>(Func<Action<T>, IEnumerator> iteratorFactory) => StartCoroutine(iteratorFactory, null);

        public static Task<T> StartCoroutine<T>(Func<Action<T>, IEnumerator> iteratorFactory, GameObject owner)
        {
            var tcs = new TaskCompletionSource<T>();
            var result = default(T);
            IEnumerator iterator;
            try
            {
                iterator = iteratorFactory(x => result = x);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
                return tcs.Task;
            }
            Run(iterator, CancellationToken.None, owner, tcs, () => result);
            return tcs.Task;
        }

        /// <summary>
        /// Completes after the given seconds of engine time. Destroying the owner cancels it.
        /// </summary>
        public static Task Delay(float seconds, Component owner) => Delay(seconds, owner, CancellationToken.None);

        public static Task Delay(float seconds, Component owner, CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<object>();
            Run(DelayIterator(seconds), ct, owner, tcs, () => null);
            return tcs.Task;
        }

        /// <summary>
        /// Completes after the given number of frames.
        /// </summary>
        public static Task DelayFrame(int frames)
        {
            var tcs = new TaskCompletionSource<object>();
            Run(DelayFrameIterator(frames), CancellationToken.None, null, tcs, () => null);
            return tcs.Task;
        }

        private static IEnumerator DelayIterator(float seconds)
        {
            var elapsed = 0f;
            while (elapsed < seconds)
            {
                yield return null;
                elapsed += Time.deltaTime;
            }
        }

        private static IEnumerator DelayFrameIterator(int frames)
        {
            for (var i = 0; i < frames; i++) yield return null;
        }

        private static void Run<T>(IEnumerator iterator, CancellationToken ct, UnityEngine.Object owner, TaskCompletionSource<T> tcs, Func<T> getResult)
        {
            if (iterator == null) throw new ArgumentNullException(nameof(iterator));
            var host = TaskHelperBehaviour.GetOrCreate();
            host.StartCoroutine(Drive(iterator, ct, owner, !ReferenceEquals(owner, null), tcs, getResult));
        }

        /// <summary>
        /// Steps the iterator itself, nested iterators included, so that whatever one of them
        /// throws reaches the task. Yielded tasks are waited for; anything else the engine waits
        /// for (null, WaitForSeconds, Coroutine, AsyncOperation...) is passed on to it.
        /// </summary>
        private static IEnumerator Drive<T>(IEnumerator iterator, CancellationToken ct, UnityEngine.Object owner, bool hasOwner, TaskCompletionSource<T> tcs, Func<T> getResult)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(iterator);
            while (stack.Count > 0)
            {
                if (ct.IsCancellationRequested || (hasOwner && owner == null))
                {
                    tcs.TrySetCanceled();
                    yield break;
                }

                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (OperationCanceledException)
                {
                    tcs.TrySetCanceled();
                    yield break;
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                    yield break;
                }

                if (!moved)
                {
                    stack.Pop();
                    continue;
                }

                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                else if (current is Task task)
                {
                    while (!task.IsCompleted)
                    {
                        if (ct.IsCancellationRequested || (hasOwner && owner == null)) break;
                        yield return null;
                    }
                }
                else
                {
                    yield return current;
                }
            }

            tcs.TrySetResult(getResult());
        }
    }
}
