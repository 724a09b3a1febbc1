using System;
using WelneLio.Times;

namespace WelneLio.Updatables
{
    /// <summary>
    /// Frame time handed to every instruction. Update takes the new elapsed time, and DeltaTime is
    /// the step since the previous one.
    /// </summary>
    public struct UpdateTime
    {
        private ElapsedTime _previous;

        public TimeSpan DeltaTime { get; private set; }

        public UpdateTime(ElapsedTime initial)
        {
            _previous = initial;
            DeltaTime = TimeSpan.Zero;
        }

        public void Update(ElapsedTime now)
        {
            DeltaTime = now - _previous;
            _previous = now;
        }
    }
}
