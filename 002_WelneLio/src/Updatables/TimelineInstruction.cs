/*
 * Runs a Timeline as an awaitable instruction. The timeline gets a private clock that starts at
 * zero and moves only by frame deltas, and it is started at construction. Its Completed
 * notification completes the instruction, which disposes it.
 */
using System;
using WelneLio.Timeline;

namespace WelneLio.Updatables
{
    public class TimelineInstruction : AwaitableInstruction
    {
        /// <summary>
        /// Its time moves only when this instruction's Update adds the frame delta.
        /// </summary>
        private class InstructionClock : IClock
        {
            public TimeSpan CurrentTime { get; set; }
        }

        public Timeline.Timeline Timeline { get; }

        private readonly InstructionClock Clock = new();

        private IDisposable _unsubscriber;

        public TimelineInstruction(Timeline.Timeline timeline) : base()
        {
            Timeline = timeline ?? throw new ArgumentNullException(nameof(timeline));
            // Start reads the clock, so the clock is assigned first.
            Timeline.Clock = Clock;
            Timeline.Start();

            _unsubscriber = Timeline.Completed.Subscribe(x => Complete());
        }

        public override void Update(ref UpdateTime time)
        {
            // The base call runs first: the timeline's finish completes and disposes this
            // instruction, after which the base would throw.
            base.Update(ref time);

            if (!Timeline.IsDisposed)
            {
                // The clock moves before the timeline updates, so the timeline sees this frame's
                // delta.
                Clock.CurrentTime += time.DeltaTime;
                Timeline.Update();
            }
        }

        public override void Dispose()
        {
            // Ends the Completed subscription before disposing the timeline itself.
            _unsubscriber.Dispose();
            Timeline.Dispose();
            base.Dispose();
        }
    }
}
