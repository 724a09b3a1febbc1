/*
 * Checks FloatAnimation at exact elapsed times. Start builds a 1000 ms animation from 0 to 10 with
 * the given easing, auto-reverse and repeat settings and starts it. Advance moves the hand-set
 * clock and then calls Update, so each assertion reads the value after a known amount of time. The
 * last test sets no clock; it uses StartAsync and steps engine frames instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelneLio.Timeline;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class TimelineTests
    {
        /// <summary>
        /// Time moves only when a test sets CurrentTime, so real time never leaks into the results.
        /// </summary>
        private class ManualClock : IClock
        {
            public TimeSpan CurrentTime { get; set; }
        }

        private static FloatAnimation Start(ManualClock clock, EasingFunction easing, bool autoReverse, RepeatBehavior repeat)
        {
            var anim = new FloatAnimation
            {
                Clock = clock,
                Duration = new Duration(1000),
                From = 0,
                To = 10,
                EasingFunction = easing,
                AutoReverse = autoReverse,
                RepeatBehavior = repeat,
            };
            // The clock is still at zero here, so elapsed time is counted from zero.
            anim.Start();
            return anim;
        }

        private static void Advance(ManualClock clock, FloatAnimation anim, int milliseconds)
        {
            clock.CurrentTime += TimeSpan.FromMilliseconds(milliseconds);
            // The value is recomputed only when Update reads the clock; moving the clock alone
            // changes nothing.
            anim.Update();
        }

        [Fact]
        public void EasedValueFollowsTheEasingAndEndsAtTheTarget()
        {
            var clock = new ManualClock();
            var anim = Start(clock, new QuadraticEase { Mode = EasingMode.EaseIn }, false, null);
            var completed = 0;
            anim.Completed.Subscribe(_ => completed++);

            Advance(clock, anim, 500);
            // Quadratic ease-in at half time gives 0.5^2 = 0.25, and 0.25 times the range of 10 is
            // 2.5.
            Assert.Equal(2.5f, anim.Value, 3);
            Assert.Equal(TimelineState.Playing, anim.State);

            Advance(clock, anim, 500);
            Assert.Equal(10f, anim.Value, 3);
            // Reaching the full 1000 ms stops the animation and raises Completed exactly once.
            Assert.Equal(TimelineState.Stop, anim.State);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void EaseOutMirrorsTheCurve()
        {
            var clock = new ManualClock();
            var anim = Start(clock, new QuadraticEase { Mode = EasingMode.EaseOut }, false, null);

            Advance(clock, anim, 250);

            // 1 - (1 - 0.25)^2 = 0.4375
            Assert.Equal(4.375f, anim.Value, 3);
        }

        [Fact]
        public void AutoReverseComesBackAndRepeatCountEndsThePlay()
        {
            var clock = new ManualClock();
            // With no easing the value moves linearly. One play runs 0 to 10 over 1000 ms and then
            // back to 0 over another 1000 ms, so two repeats end at 4000 ms.
            var anim = Start(clock, null, true, new RepeatBehavior(2));

            Advance(clock, anim, 1000);
            Assert.Equal(10f, anim.Value, 3);
            Advance(clock, anim, 500);
            Assert.Equal(5f, anim.Value, 3);
            Advance(clock, anim, 500);
            // First play over: a repeat starts from the beginning.
            Assert.Equal(TimelineState.Playing, anim.State);
            Advance(clock, anim, 250);
            // This is 250 ms into the second play, so 0.25 × 10 = 2.5.
            Assert.Equal(2.5f, anim.Value, 3);
            Advance(clock, anim, 1750);

            Assert.Equal(TimelineState.Stop, anim.State);
            Assert.True(anim.IsDisposed);
            // The steps add up to 1000 + 500 + 500 + 250 + 1750 = 4000 ms, so both plays are done.
            // The value rests at 0, the end of the reversed half, and the animation has disposed
            // itself.
            Assert.Equal(0f, anim.Value, 3);
        }

        [Fact]
        public void ForeverKeepsRepeating()
        {
            var clock = new ManualClock();
            var anim = Start(clock, null, false, RepeatBehavior.Forever);

            for (var i = 0; i < 10; i++) Advance(clock, anim, 1000);
            // Ten full cycles end exactly at a cycle boundary, so the extra 300 ms gives 0.3 × 10
            // = 3.
            Advance(clock, anim, 300);

            Assert.Equal(TimelineState.Playing, anim.State);
            Assert.Equal(3f, anim.Value, 3);
        }

        [Fact]
        public void PausedTimeIsLeftOut()
        {
            var clock = new ManualClock();
            var anim = Start(clock, null, false, RepeatBehavior.Once);

            Advance(clock, anim, 200);
            anim.Pause();
            Advance(clock, anim, 5000);
            anim.Resume();
            Advance(clock, anim, 200);

            // Only 200 + 200 = 400 ms of playing time count, because the 5000 ms spent paused is
            // left out, so 0.4 × 10 = 4.
            Assert.Equal(4f, anim.Value, 3);
        }

        [Fact]
        public void StartAsyncPlaysOnEngineFrames()
        {
            Engine.Reset();
            var anim = new FloatAnimation { Duration = new Duration(500), From = 0, To = 1, RepeatBehavior = RepeatBehavior.Once };
            var values = new List<float>();

            // The callback runs on every update with the current value. With no Clock set, the
            // test expects engine frames to drive the animation.
            var task = anim.StartAsync(() => values.Add(anim.Value), default);
            // Half a second is 30 frames at the fixed 1/60 s.
            Engine.Frames(29);
            Assert.False(task.IsCompleted);
            Engine.Frames(2);

            Assert.True(task.IsCompletedSuccessfully);
            Assert.Equal(1f, values[values.Count - 1], 3);
            // Index 14 is the fifteenth callback, about 0.25 s in at 1/60 s per frame, which is
            // half of the 0.5 s duration; the two-digit tolerance allows for a frame of offset.
            Assert.Equal(0.5f, values[14], 2);
        }
    }
}
