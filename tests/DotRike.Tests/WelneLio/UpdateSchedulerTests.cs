/*
 * Checks UpdateScheduler running delay, timer, timeline and composite instructions. RunUntil
 * starts RunAsync with a timekeeper that advances 100 ms per reading and polls a condition every 5
 * ms. Once the condition holds, it disposes the scheduler and awaits the run. Errors thrown by
 * items are collected from UnhandledException so that the tests can check them. Each scheduler
 * test body runs through Task.Run; the last test awaits AwaitableInstruction directly with no
 * scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelneLio.Timeline;
using WelneLio.Times;
using WelneLio.Updatables;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class UpdateSchedulerTests
    {
        /// <summary>
        /// Every reading is 100 ms after the one before, so each scheduler frame lasts 100 ms.
        /// </summary>
        private class SteppingTimekeeper : ITimekeeper
        {
            private int _readings;

            /// <summary>
            /// The first reading is 0 ms, then 100, 200 and so on, because the counter is
            /// incremented after the value is taken.
            /// </summary>
            public ElapsedTime Elapsed => new ElapsedTime(TimeSpan.FromMilliseconds(100 * _readings++));

            public DateTimeOffset StartTime => DateTimeOffset.MinValue;
        }

        private static async Task RunUntil(UpdateScheduler scheduler, Func<bool> condition)
        {
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                var run = scheduler.RunAsync(new SteppingTimekeeper(), cts.Token);
                while (!condition() && !cts.IsCancellationRequested) await Task.Delay(5);
                // The scheduler is disposed before the run task is awaited; awaiting the run
                // afterwards lets a fault of the loop fail the test.
                scheduler.Dispose();
                await run;
            }
        }

        // The scheduler and the waits run on the thread pool, away from any frame loop's context.
        [Fact]
        public Task RunsInstructionsAndDropsThemWhenTheyEnd() => Task.Run(async () =>
        {
            var errors = new List<Exception>();
            var scheduler = new UpdateScheduler(1000);
            scheduler.UnhandledException += (s, e) => errors.Add((Exception)e.ExceptionObject);

            // With 100 ms frames, the 300 ms delay and the 500 ms animation end within a few
            // frames, and the 100 ms timer ticks about once a frame.
            var delay = new DelayInstruction(TimeSpan.FromMilliseconds(300));
            var animation = new FloatAnimation { Duration = new Duration(500), From = 0, To = 1 };
            var timeline = new TimelineInstruction(animation);
            var ticks = 0;
            var timer = new TimerInstruction(TimeSpan.FromMilliseconds(100), () => ticks++);
            scheduler.Add(delay);
            scheduler.Add(timeline);
            scheduler.Add(timer);

            // Two more frames after both ended, so that the scheduler has dropped them.
            var ticksAtEnd = -1;
            // Once both instructions have ended, the tick count is noted, and the wait goes on for
            // two more ticks, which gives the scheduler frames in which to drop the ended items.
            await RunUntil(scheduler, () =>
            {
                // Volatile.Read is used because ticks is written by the scheduler's loop and read
                // by this polling code on another thread.
                if (ticksAtEnd < 0 && delay.IsCompleted && timeline.IsCompleted) ticksAtEnd = Volatile.Read(ref ticks);
                return ticksAtEnd >= 0 && Volatile.Read(ref ticks) >= ticksAtEnd + 2;
            });

            Assert.True(delay.IsCompleted && !delay.IsCanceled);
            Assert.True(timeline.IsCompleted && !timeline.IsCanceled);
            Assert.Equal(1f, animation.Value);
            // The ended delay and timeline are gone and only the timer remains, since nothing ends
            // it.
            Assert.Equal(new object[] { timer }, scheduler.Updatables.ToArray());
            // The timeline alone needs 500 ms of 100 ms frames, so the timer must have ticked at
            // least 5 times.
            Assert.True(ticks >= 5);
            Assert.Empty(errors);
        });

        [Fact]
        public Task CompositeEndsWithItsChildrenAndAwaitContinuesAfterCompletion() => Task.Run(async () =>
        {
            var scheduler = new UpdateScheduler(1000);
            var first = new DelayInstruction(TimeSpan.FromMilliseconds(200));
            var second = new DelayInstruction(TimeSpan.FromMilliseconds(400));
            // Only the composite is added to the scheduler, so the two delays can complete only if
            // the composite updates them itself.
            var all = AwaitableInstruction.WhenAll(first, second);
            var continued = false;
            async Task AwaitAll()
            {
                await all;
                continued = true;
            }
            // The await starts before the scheduler runs; continued becomes true only after the
            // composite completes and the await resumes.
            var awaiting = AwaitAll();
            scheduler.Add(all);

            await RunUntil(scheduler, () => continued);
            await awaiting;

            Assert.True(first.IsCompleted && second.IsCompleted && all.IsCompleted);
            Assert.False(all.IsCanceled);
        });

        [Fact]
        public Task AFailingItemIsReportedAndTheOthersGoOn() => Task.Run(async () =>
        {
            var errors = new List<Exception>();
            var scheduler = new UpdateScheduler(1000);
            scheduler.UnhandledException += (s, e) => errors.Add((Exception)e.ExceptionObject);
            // This timer throws on every tick; each throw is reported through UnhandledException,
            // and the delay must still complete.
            var failing = new TimerInstruction(TimeSpan.FromMilliseconds(100), () => throw new InvalidOperationException("tick"));
            var delay = new DelayInstruction(TimeSpan.FromMilliseconds(300));
            scheduler.Add(failing);
            scheduler.Add(delay);

            await RunUntil(scheduler, () => delay.IsCompleted);

            Assert.True(delay.IsCompleted && !delay.IsCanceled);
            Assert.NotEmpty(errors);
            // Every collected error must be the timer's, so no other item failed.
            Assert.All(errors, e => Assert.Equal("tick", e.Message));
        });

        /// <summary>
        /// Removes itself from the scheduler inside its own Update. The test checks that the frame
        /// still goes on to update the delay and that no second Update happens.
        /// </summary>
        private class SelfRemoving : ContinualInstruction
        {
            public UpdateScheduler Scheduler;
            public int Updates;

            public override void Update(ref UpdateTime time)
            {
                Updates++;
                Scheduler.Remove(this);
            }
        }

        [Fact]
        public Task AnItemThatRemovesItselfInItsUpdateStopsNoFrame() => Task.Run(async () =>
        {
            var scheduler = new UpdateScheduler(1000);
            var removing = new SelfRemoving { Scheduler = scheduler };
            var delay = new DelayInstruction(TimeSpan.FromMilliseconds(300));
            scheduler.Add(removing);
            scheduler.Add(delay);

            await RunUntil(scheduler, () => delay.IsCompleted);

            Assert.True(delay.IsCompleted && !delay.IsCanceled);
            // A count of exactly 1 shows that the removal took effect before the next frame.
            Assert.Equal(1, removing.Updates);
        });

        [Fact]
        public async Task AFaultedTaskEndsItsInstructionWithTheError()
        {
            // The original exception type comes back out of the instruction when it is awaited,
            // with no scheduler involved.
            var plain = AwaitableInstruction.FromTask(Task.FromException(new InvalidOperationException("plain")));
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await plain);

            // The generic form is raced against a 5 s delay, so an await that never finishes fails
            // Assert.Same instead of hanging the test.
            var generic = Task.Run(async () => await AwaitableInstruction.FromTask(Task.FromException<int>(new InvalidOperationException("generic"))));
            Assert.Same(generic, await Task.WhenAny(generic, Task.Delay(TimeSpan.FromSeconds(5))));
            await Assert.ThrowsAsync<InvalidOperationException>(() => generic);
        }
    }
}
