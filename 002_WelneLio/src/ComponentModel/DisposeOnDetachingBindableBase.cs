using System;
using System.Reactive.Disposables;
using GeneratedCommon.Data;
using WelneLio.Timer;

namespace WelneLio.ComponentModel
{
    /// <summary>
    /// View model that lives while views show it. The first view to take it as DataContext calls
    /// OnFirstAttaching; when the last one lets go, OnLastDetaching runs and Disposables are
    /// disposed and renewed, so the next attach starts clean.
    /// </summary>
    public abstract class DisposeOnDetachingBindableBase : BindableBase
    {
        private int _attachedCount;

        protected CompositeDisposable Disposables { get; private set; } = new CompositeDisposable();

        protected virtual void OnFirstAttaching()
        {
        }

        protected virtual void OnLastDetaching()
        {
        }

        /// <summary>
        /// Calls the action now and then every interval until the last view detaches.
        /// </summary>
        protected IDisposable AddIntervalUpdate(Action update, TimeSpan interval)
        {
            var d = IntervalUpdater.Start(update, interval);
            Disposables.Add(d);
            return d;
        }

        internal void Attach()
        {
            _attachedCount++;
            if (_attachedCount == 1) OnFirstAttaching();
        }

        internal void Detach()
        {
            if (_attachedCount == 0) return;
            _attachedCount--;
            if (_attachedCount > 0) return;

            OnLastDetaching();
            Disposables.Dispose();
            Disposables = new CompositeDisposable();
        }
    }
}
