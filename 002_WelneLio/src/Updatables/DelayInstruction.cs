/*
 * Completes once the summed DeltaTime reaches Interval. With 16 ms frames and a 50 ms interval,
 * the fourth Update, at 64 ms, completes it. A zero Interval completes on the first Update.
 */
using System;

namespace WelneLio.Updatables
{
    public class DelayInstruction : AwaitableInstruction
    {
        private TimeSpan _progress;

        public TimeSpan Interval { get; }

        public DelayInstruction(TimeSpan interval) : base()
        {
            Interval = interval;
        }

        public override void Update(ref UpdateTime data)
        {
            base.Update(ref data);
            this._progress += data.DeltaTime;

            if (_progress >= Interval) Complete();
        }
    }
}
