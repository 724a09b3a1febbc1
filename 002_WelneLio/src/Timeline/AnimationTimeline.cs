/*
 * Turns clock time, scaled by SpeedRatio, into a Progress between 0 and 1, with optional easing,
 * auto-reverse and repeats. Start resets the state and sets it playing. Update must then be called
 * again and again, and each call advances by the clock time since the last call. Pause and Resume
 * move the start time forward so that paused time is not counted. Stop writes the final progress
 * and sets IsDisposed.
 */
using System;

namespace WelneLio.Timeline
{
    public class AnimationTimeline : Timeline
    {
        /// <summary>
        /// True during the backward half of an auto-reversed cycle.
        /// </summary>
        private bool _reverse = false;
        /// <summary>
        /// Number of the current cycle, counting from 1 after Reset.
        /// </summary>
        private int _repeatCount;
        private TimeSpan _startTime;
        /// <summary>
        /// Speed-scaled time within the current cycle. It is not reset at the turn of an
        /// auto-reverse, so it runs up to twice Duration.
        /// </summary>
        private TimeSpan _progressTime;
        private TimeSpan _lastUpdateTime;

        public EasingFunction EasingFunction { get; set; }

        /// <summary>
        /// When this is set and returns false, the next Update stops the timeline.
        /// </summary>
        public Func<bool> IsActive { get; set; }

        public override void Start()
        {
            // A running or paused timeline is stopped first, so its final progress is written
            // before Reset.
            if (State != TimelineState.Stop) Stop();
            Reset();

            State = TimelineState.Playing;
        }
        public override void Stop()
        {
            if (State == TimelineState.Stop) return;

            // An auto-reversed run ends back at its start, so its final progress is 0. Otherwise
            // it is 1, eased when an easing function is set.
            float p = AutoReverse ? 0f : 1f;
            if (EasingFunction != null) p = EasingFunction.Ease(p);

            Progress = p;
            State = TimelineState.Stop;
            IsDisposed = true;
        }

        public override void Pause()
        {
            State = TimelineState.Pause;
        }

        public override void Resume()
        {
            State = TimelineState.Playing;
            // Moving the start and last update times forward keeps paused time out of the progress and playing time.
            _startTime += Clock.CurrentTime - _lastUpdateTime;
            _lastUpdateTime = Clock.CurrentTime;
        }

        public override void Reset()
        {
            _reverse = false;
            IsDisposed = false;
            _startTime = Clock.CurrentTime;
            _repeatCount = 1;
            _progressTime = TimeSpan.Zero;
            _lastUpdateTime = Clock.CurrentTime;
        }

        /// <summary>
        /// Clock time since the start, not scaled by SpeedRatio. Paused spans are excluded because
        /// Resume moves _startTime forward.
        /// </summary>
        private TimeSpan PlayingTime => Clock.CurrentTime - _startTime;

        /// <summary>
        /// Count 3 repeats while _repeatCount is 1 or 2 and stops at 3, so three cycles run in all.
        /// </summary>
        private bool CanRepeat
        {
            get
            {
                if (RepeatBehavior == null) return false;
                else if (RepeatBehavior == WelneLio.Timeline.RepeatBehavior.Forever) return true;
                else if (RepeatBehavior.HasCount) return _repeatCount < RepeatBehavior.Count;
                else if (RepeatBehavior.HasDuration) return PlayingTime < RepeatBehavior.Duration;
                else return false;
            }
        }

        public override void Update()
        {
            if (State != TimelineState.Playing) return;

            if (IsActive?.Invoke() == false)
            {
                Stop();
            }
            else
            {
                var t = Clock.CurrentTime;
                var elapsed = t - _lastUpdateTime;
                // Example: 16 ms of clock time at SpeedRatio 2 adds 32 ms of progress.
                _progressTime += new TimeSpan((long)(elapsed.Ticks * SpeedRatio));

                float p = 0;
                // On the way back p is 2 − progress/duration. With a 1 s Duration, a progress time
                // of 1.5 s gives 0.5 and 2 s gives 0.
                if (_reverse) p = 1f + (1f - (float)_progressTime.Ticks / (float)Duration.TimeSpan.Ticks);
                else p = (float)_progressTime.Ticks / (float)Duration.TimeSpan.Ticks;

                if (p < 0) p = 0;
                if (p > 1f) p = 1f;

                // The first update that reaches or passes the forward end flips direction. Any
                // overshoot stays in _progressTime, so the backward half continues from it.
                if (AutoReverse && p == 1f) _reverse = !_reverse;

                if (EasingFunction != null) p = EasingFunction.Ease(p);

                Progress = p;

                // A cycle with a 1 s Duration lasts 1 s, or 2 s with AutoReverse.
                var totalTicks = Duration.TimeSpan.Ticks * (AutoReverse ? 2 : 1);

                _lastUpdateTime = t;

                // A duration-limited repeat stops as soon as PlayingTime passes the limit, even in
                // the middle of a cycle.
                if (RepeatBehavior != null && RepeatBehavior.HasDuration && PlayingTime > RepeatBehavior.Duration)
                {
                    Stop();
                    return;
                }

                if (_progressTime.Ticks >= totalTicks)
                {
                    if (CanRepeat)
                    {
                        // Starting the next cycle at zero drops any overshoot past totalTicks.
                        _progressTime = TimeSpan.Zero;
                        _reverse = false;
                        _repeatCount++;
                    }
                    else Stop();
                }
            }
        }
    }
}
