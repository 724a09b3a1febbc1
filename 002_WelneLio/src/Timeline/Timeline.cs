using System;
using System.Collections;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace WelneLio.Timeline
{
    /// <summary>
    /// Base of the timelines. A subclass computes Progress from Clock on each Update; Stop marks
    /// the finish by setting IsDisposed, which raises Completed.
    /// </summary>
    public abstract class Timeline : IDisposable
    {
        private readonly Subject<Unit> _completed = new Subject<Unit>();
        private bool _isDisposed;

        public IClock Clock { get; set; }

        public TimelineState State { get; protected set; }

        public float Progress { get; protected set; }

        /// <summary>
        /// True once the timeline has finished. Turning true raises Completed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
            protected set
            {
                var finishing = value && !_isDisposed;
                _isDisposed = value;
                if (finishing) _completed.OnNext(Unit.Default);
            }
        }

        public Duration Duration { get; set; }

        public bool AutoReverse { get; set; }

        /// <summary>
        /// Null plays once.
        /// </summary>
        public RepeatBehavior RepeatBehavior { get; set; }

        public double SpeedRatio { get; set; } = 1;

        public IObservable<Unit> Completed => _completed;

        public abstract void Start();

        public abstract void Stop();

        public abstract void Pause();

        public abstract void Resume();

        public abstract void Reset();

        public abstract void Update();

        /// <summary>
        /// Plays the timeline on the engine's frames: it starts now and is updated once a frame by
        /// the frame time, calling onUpdate after each update. The task completes when the
        /// timeline stops and is cancelled by the token.
        /// </summary>
        public Task StartAsync(Action onUpdate, CancellationToken ct)
        {
            var clock = new FrameClock();
            Clock = clock;
            Start();
            return TaskHelper.StartCoroutine(PlayIterator(clock, onUpdate), ct);
        }

        private IEnumerator PlayIterator(FrameClock clock, Action onUpdate)
        {
            while (State != TimelineState.Stop)
            {
                yield return null;
                clock.CurrentTime += TimeSpan.FromSeconds(Time.deltaTime);
                Update();
                onUpdate?.Invoke();
            }
        }

        public void Dispose()
        {
            if (State != TimelineState.Stop) Stop();
            _completed.OnCompleted();
        }

        private class FrameClock : IClock
        {
            public TimeSpan CurrentTime { get; set; }
        }
    }
}
