/*
 * Tests the task helpers from GeneratedCommon.Tasks on tasks that are already completed, faulted
 * or cancelled, checking which callbacks run and how faults and cancellations pass through. Most
 * tests are async xUnit tests that simply await the result. The tests that tie callbacks to
 * GameObjects reset the engine and pump a frame so the continuations get their turn before the
 * check. The logging test watches Unity's log event, and the last test turns an observable's first
 * value into a task.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using UnityEngine;
using Xunit;

namespace DotRike.Tests.Navigation
{
    public class TaskExtensionsTests
    {
        [Fact]
        public async Task OnSuccess_PassesTheResultOn_AndSkipsAFaultedTask()
        {
            // The result 2 goes through x * 3 to give 6.
            Assert.Equal(6, await Task.FromResult(2).OnSuccess(x => x * 3));

            var ran = false;
            var failed = Task.FromException<int>(new InvalidOperationException("lost"));
            // The fault passes on unchanged, type and message, and the success callback never
            // runs.
            var e = await Assert.ThrowsAsync<InvalidOperationException>(() => failed.OnSuccess(x => { ran = true; }));
            Assert.Equal("lost", e.Message);
            Assert.False(ran);

            // A cancelled source leaves the result cancelled, not faulted, so the lambda's true
            // never appears.
            var cancelled = Task.FromCanceled(new CancellationToken(true)).OnSuccess(() => true);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
            Assert.True(cancelled.IsCanceled);
        }

        [Fact]
        public async Task OnSuccessWithTask_UnwrapsTheTaskItStarts()
        {
            // The callback returns a Task<string>; getting "ab" shows the inner task is awaited
            // rather than handed back nested.
            var result = await Task.FromResult("a").OnSuccessWithTask(x => Task.FromResult(x + "b"));

            Assert.Equal("ab", result);
        }

        [Fact]
        public async Task Then_RunsHoweverTheTaskEnded_AndThrowIfExceptionSurfacesAFault()
        {
            var failed = Task.FromException(new InvalidOperationException("lost"));
            Task seen = null;

            // Then hands over the antecedent task itself and, on its own, does not rethrow the
            // fault.
            await failed.Then(t => { seen = t; });
            Assert.Same(failed, seen);

            // ThrowIfException rethrows the original InvalidOperationException, not a wrapper.
            var e = await Assert.ThrowsAsync<InvalidOperationException>(() => failed.Then(t => t.ThrowIfException()));
            Assert.Equal("lost", e.Message);

            // A cancellation is no exception: it passes ThrowIfException.
            await Task.FromCanceled(new CancellationToken(true)).Then(t => t.ThrowIfException());

            // The callback's return value becomes the result even when the antecedent faulted.
            Assert.Equal(5, await failed.Then(_ => 5));
        }

        [Fact]
        public async Task OnError_HandsTheFaultOver_AndTheFaultIsHandled()
        {
            Exception seen = null;

            // Awaiting this does not throw, so OnError consumes the fault after passing it on.
            await Task.FromException(new InvalidOperationException("lost")).OnError(e => seen = e);

            Assert.Equal("lost", seen.Message);
        }

        [Fact]
        public void ACallbackTiedToADestroyedObjectIsSkipped()
        {
            Engine.Reset();
            var owner = new GameObject("Owner");
            var live = new GameObject("Live");
            var ran = new List<string>();
            UnityEngine.Object.Destroy(owner);
            // The frame lets the Destroy take effect before the callbacks are tied to owner.
            Engine.Frame();

            // The extra argument ties each callback to a GameObject; Then is skipped too, not only
            // OnSuccess.
            Task.CompletedTask.OnSuccess(() => ran.Add("owner"), owner).FireAndForget();
            Task.CompletedTask.Then(_ => ran.Add("owner"), owner).FireAndForget();
            Task.CompletedTask.OnSuccess(() => ran.Add("live"), live).FireAndForget();
            Engine.Frame();

            // Only the callback tied to the live object ran.
            Assert.Equal(new[] { "live" }, ran);
        }

        [Fact]
        public void FireAndForget_LogsAFault_ButNotACancellation()
        {
            var logged = new List<string>();
            Application.LogCallback log = (condition, stackTrace, type) =>
            {
                // Only entries of type Exception are collected, so other log output is ignored.
                if (type == LogType.Exception) logged.Add(condition);
            };
            Application.logMessageReceived += log;
            try
            {
                Task.FromException(new InvalidOperationException("lost")).FireAndForget();
                Task.FromCanceled(new CancellationToken(true)).FireAndForget();
            }
            finally
            {
                // Unsubscribing in finally keeps the handler off the static event even if a call
                // throws.
                Application.logMessageReceived -= log;
            }

            // Exactly one entry: the fault was logged, the cancellation was not.
            var message = Assert.Single(logged);
            Assert.Contains("lost", message);
        }

        [Fact]
        public async Task ToFirstTask_GivesTheFirstValue_OrEndsWithTheToken()
        {
            var subject = new Subject<int>();
            var first = subject.ToFirstTask(CancellationToken.None);
            subject.OnNext(7);
            subject.OnNext(8);
            // The first value 7 completes the task; the later 8 is ignored.
            Assert.Equal(7, await first);

            var cts = new CancellationTokenSource();
            var cancelled = subject.ToFirstTask(cts.Token);
            // With the extra true, cancellation completes the task with the default 0 instead of
            // cancelling it.
            var completed = subject.ToFirstTask(cts.Token, true);
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
            Assert.Equal(0, await completed);
        }
    }
}
