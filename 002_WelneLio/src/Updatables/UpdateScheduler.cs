/*
 * Runs a frame loop on the caller's async context. Each frame moves queued updatables into the
 * list and refreshes the timekeeper when it is updatable. It then advances the shared UpdateTime,
 * updates a snapshot of the list and waits out the rest of the frame. Add may run on any thread
 * through the queue, while Remove locks the list. Exceptions from updatables go to
 * UnhandledException, and the loop keeps running.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelneLio.Times;

namespace WelneLio.Updatables
{
    public class UpdateScheduler : IDisposable
    {
        /// <summary>
        /// Raised for each exception an updatable's Update throws. With no handler attached, the
        /// exception is dropped.
        /// </summary>
        public event UnhandledExceptionEventHandler UnhandledException;

        private int? _targetRate;
        private bool _isPlaying;
        /// <summary>
        /// Add enqueues here from any thread. The queue is drained into _updatables at the start of
        /// each frame.
        /// </summary>
        private readonly ConcurrentQueue<IUpdatable<UpdateTime>> _updatableQueue;
        private readonly List<IUpdatable<UpdateTime>> _updatables = new();

        public int? TargetRate
        {
            get => _targetRate;
            set
            {
                _targetRate = value;
                // Whole milliseconds: 60 gives 16 rather than 16.67. Null gives 0, so frames only
                // yield. A rate of 0 throws DivideByZeroException.
                DelayTime = value.HasValue ? 1000 / value.Value : 0;
            }
        }

        public int DelayTime { get; private set; }

        public IEnumerable<IUpdatable<UpdateTime>> Updatables => _updatables;

        public UpdateScheduler(int? targetRate = 60, IEnumerable<IUpdatable<UpdateTime>> updatables = null)
        {
            TargetRate = targetRate;
            _updatableQueue = updatables == null ?
                new ConcurrentQueue<IUpdatable<UpdateTime>>() :
                new ConcurrentQueue<IUpdatable<UpdateTime>>(updatables);
        }

        public void Add(IUpdatable<UpdateTime> updatable)
        {
            _updatableQueue.Enqueue(updatable);
        }

        public bool Remove(IUpdatable<UpdateTime> updatable)
        {
            // Finds only updatables already moved out of the queue. One added since the last frame
            // is not found and gives false.
            lock (_updatables) return _updatables.Remove(updatable);
        }

        public async Task RunAsync(ITimekeeper timekeeper = null, CancellationToken ct = new())
        {
            if (_isPlaying) throw new InvalidOperationException("This scheduler has started already.");
            _isPlaying = true;

            var updatableQueue = _updatableQueue;
            var updatables = _updatables;

            timekeeper ??= new SimpleTimekeeper();
            // Only a timekeeper that implements IUpdatable, such as UpdatableTimekeeper, is
            // refreshed each frame.
            var updatableTimekeeper = timekeeper as WelneLio.IUpdatable;
            updatableTimekeeper?.Update();

            // Created once and advanced in place, then passed by ref to every updatable.
            var updateTime = new UpdateTime(timekeeper.Elapsed);
            while (!ct.IsCancellationRequested && _isPlaying)
            {
                var before = DateTimeOffset.Now;

                UpdateList(updatableQueue, updatables);
                // Refreshed after the list is filled, so newly added updatables get this frame's
                // time.
                updatableTimekeeper?.Update();

                updateTime.Update(timekeeper.Elapsed);
                Update(updatables, ref updateTime);

                var elapsed = DateTimeOffset.Now - before;

                // Subtracts the frame's own work. DelayTime 16 with 5 ms of work waits 11 ms. At
                // 16 ms or more of work, Task.Yield still lets other work run between frames.
                var delay = (int)(DelayTime - elapsed.TotalMilliseconds);
                if (delay > 0) await Task.Delay(delay);
                else await Task.Yield();
            }
        }

        private void UpdateList(ConcurrentQueue<IUpdatable<UpdateTime>> queue, List<IUpdatable<UpdateTime>> list)
        {
            while (true)
            {
                if (!queue.TryDequeue(out var updatable))
                {
                    break;
                }

                // Locked for each item because Remove can run on another thread.
                lock (list) list.Add(updatable);
            }
        }

        protected void Update(List<IUpdatable<UpdateTime>> updatables, ref UpdateTime updateTime)
        {
            IUpdatable<UpdateTime>[] snapshot;
            lock (updatables)
            {
                // Disposed updatables are pruned and the rest copied under the lock, so updates
                // run without holding it. Removals made during the pass take effect next frame.
                updatables.RemoveAll(x => x.IsDisposed);
                snapshot = updatables.ToArray();
            }
            foreach (var updatable in snapshot)
            {
                try
                {
                    updatable.Update(ref updateTime);
                }
                catch (Exception e)
                {
                    OnError(updatable, e);
                }
            }
        }

        private void OnError(IUpdatable<UpdateTime> updatable, Exception e)
        {
            // The updatable argument is not used, and the exception is reported as
            // non-terminating.
            UnhandledException?.Invoke(this, new UnhandledExceptionEventArgs(e, false));
        }

        /// <summary>
        /// The loop exits at its next check, after the current frame and its delay. No updatable is
        /// disposed.
        /// </summary>
        public void Dispose() => _isPlaying = false;
    }
}
