/*
 * Holds a copy of the inner timekeeper's Elapsed and refreshes it only on Update, so every read
 * within a frame sees the same value. Without an inner timekeeper it creates a SimpleTimekeeper.
 * Dispose disposes the inner timekeeper when it is IDisposable, and only the first call does so.
 */
using WelneLio.Times;
using System;

namespace WelneLio.Updatables
{
    public class UpdatableTimekeeper : ITimekeeper, IUpdatable, IDisposable
    {
        private readonly ITimekeeper _inner;

        public UpdatableTimekeeper(ITimekeeper inner = null)
        {
            _inner = inner ?? new SimpleTimekeeper();
            Elapsed = _inner.Elapsed;
        }

        public void Update() => Elapsed = _inner.Elapsed;

        public ElapsedTime Elapsed { get; private set; }

        public DateTimeOffset StartTime => _inner.StartTime;

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            if (_inner is IDisposable d) d.Dispose();
        }
    }
}
