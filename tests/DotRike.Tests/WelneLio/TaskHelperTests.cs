/*
 * Checks TaskHelper, which turns frame waits, timed delays and coroutines into Tasks. Engine.Reset
 * gives each test a clean engine, and Engine.Frames advances it by whole frames, so completion can
 * be checked frame by frame. The private iterators are the coroutines under test: Steps yields
 * once per frame and then reports its count, Nested waits on a task and then on a failing inner
 * coroutine, and Fail throws after one frame.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using WelneLio;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class TaskHelperTests
    {
        /// <summary>
        /// With frames = 3, the loop takes three engine frames and then calls setResult(3).
        /// </summary>
        private static IEnumerator Steps(Action<int> setResult, int frames)
        {
            for (var i = 0; i < frames; i++) yield return null;
            setResult(frames);
        }

        private static IEnumerator Nested(Task inner)
        {
            yield return inner;
            yield return Fail();
        }

        private static IEnumerator Fail()
        {
            yield return null;
            throw new InvalidOperationException("inner");
        }

        [Fact]
        public void DelaysCountEngineTime()
        {
            Engine.Reset();
            var owner = new GameObject("Owner");
            var delay = TaskHelper.Delay(0.5f, owner.transform);
            var frames = TaskHelper.DelayFrame(2);

            Engine.Frames(1);
            Assert.False(frames.IsCompleted);
            Engine.Frames(1);
            Assert.True(frames.IsCompletedSuccessfully);

            // After 29 frames in total the 0.5 s delay is still pending, and two more frames
            // complete it, which fits 30 frames of 1/60 s.
            Engine.Frames(27);
            Assert.False(delay.IsCompleted);
            Engine.Frames(2);
            Assert.True(delay.IsCompletedSuccessfully);
        }

        [Fact]
        public void ACoroutineGivesItsResultWhenItEnds()
        {
            Engine.Reset();
            var task = TaskHelper.StartCoroutine<int>(c => Steps(c, 3));

            Engine.Frames(2);
            Assert.False(task.IsCompleted);
            // Four frames cover the three yields plus the frame on which the coroutine ends and
            // sets the result.
            Engine.Frames(2);

            Assert.Equal(3, task.Result);
        }

        [Fact]
        public void AYieldedTaskIsWaitedForAndANestedFaultReachesTheTask()
        {
            Engine.Reset();
            var inner = TaskHelper.DelayFrame(5);
            // The inner task needs 5 frames, so after 4 frames the outer task is still waiting. By
            // frame 8 Fail has thrown, and its exception faults the outer task.
            var task = TaskHelper.StartCoroutine(Nested(inner));

            Engine.Frames(4);
            Assert.False(task.IsCompleted);
            Engine.Frames(4);

            Assert.True(task.IsFaulted);
            Assert.Equal("inner", task.Exception.InnerException.Message);
        }

        [Fact]
        public void TheTokenOrTheOwnersEndCancels()
        {
            Engine.Reset();
            var cts = new CancellationTokenSource();
            var owner = new GameObject("Owner");
            // Both coroutines would run for 100 frames. One is stopped by cancelling its token and
            // the other by destroying its owner GameObject, and both must end cancelled rather
            // than faulted.
            var byToken = TaskHelper.StartCoroutine(Steps(_ => { }, 100), cts.Token);
            var byOwner = TaskHelper.StartCoroutine(Steps(_ => { }, 100), owner);

            Engine.Frames(2);
            cts.Cancel();
            UnityEngine.Object.Destroy(owner);
            Engine.Frames(2);

            Assert.True(byToken.IsCanceled);
            Assert.True(byOwner.IsCanceled);
        }
    }
}
