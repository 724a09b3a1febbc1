/*
 * Calls a tick callback each time the summed DeltaTime reaches Interval. It passes the callback
 * the timer itself and the stored state. The timer never disposes itself, so it ticks until
 * someone else disposes it, which the callback can do through its first argument.
 */
using System;

namespace WelneLio.Updatables
{
    public class TimerInstruction : ContinualInstruction
    {
        private Action<TimerInstruction, object> _tick;
        private TimeSpan _elapsed;

        public TimeSpan Interval { get; }

        private object _state { get; }

        /// <summary>
        /// Both short constructors adapt their callback to the three-argument form with null state.
        /// </summary>
        public TimerInstruction(TimeSpan interval, Action tick) : this(interval, (timer, arg) => tick(), null)
        {

        }

        public TimerInstruction(TimeSpan interval, Action<TimerInstruction> tick) : this(interval, (timer, arg) => tick(timer), null)
        {

        }

        public TimerInstruction(TimeSpan interval, Action<TimerInstruction, object> tick, object state)
        {
            if (tick == null)
            {
                throw new ArgumentNullException(nameof(tick));
            }

            // Zero and negative intervals are rejected.
            if (interval <= TimeSpan.Zero)
            {
                throw new ArgumentException("Timer interval must be greater than zero.", nameof(interval));
            }

            Interval = interval;
            _tick = tick;
            _state = state;
        }

        public override void Update(ref UpdateTime data)
        {
            _elapsed += data.DeltaTime;
            if(_elapsed >= Interval)
            {
                // Resetting to zero drops any overshoot. A 100 ms interval with 30 ms frames ticks
                // at 120 ms and again at 240 ms.
                _elapsed = TimeSpan.Zero;
                _tick?.Invoke(this, _state);
            }
        }
    }
}
