/*
 * Awaitable units of work driven by per-frame Update calls instead of threads. An instruction
 * finishes once: by Complete, Cancel, SetException or a direct Dispose. Dispose is the single
 * place that marks it finished and runs the queued continuations, synchronously, on the thread
 * that caused the finish. The awaiter structs let `await` run on an instruction. The completion
 * sources let outside code complete one. WhenAll and FromTask combine instructions and bridge
 * Tasks.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using SystemAsync;

namespace WelneLio.Updatables
{
    public abstract class AwaitableInstruction : ContinualInstruction
    {
        /// <summary>
        /// Checked only in Update, so a cancel takes effect on the next frame.
        /// </summary>
        private readonly CancellationToken _ct;
        /// <summary>
        /// Combined delegate of every pending continuation. Dispose invokes it once and then clears
        /// it.
        /// </summary>
        private Action _continuation;

        /// <summary>
        /// Completed at construction, so awaiting it continues at once.
        /// </summary>
        public static readonly AwaitableInstruction CompletedeInstruction = new EmptyAwaitableInstruction();

        private class EmptyAwaitableInstruction : AwaitableInstruction
        {
            public EmptyAwaitableInstruction() : base()
            {
                Complete();
            }
        }

        private class WhenAllInstructions : AwaitableInstruction
        {
            private AwaitableInstruction[] _instructions;

            /// <summary>
            /// Children not yet disposed, used to pass on Update and Dispose.
            /// </summary>
            public System.Collections.Generic.IEnumerable<AwaitableInstruction> Instructions => _instructions.Where(x => !x.IsDisposed);

            public WhenAllInstructions(AwaitableInstruction[] instructions) : base()
            {
                _instructions = instructions ?? throw new ArgumentNullException(nameof(instructions));
                // An empty set completes immediately.
                if (instructions.Length == 0)
                {
                    Complete();
                    return;
                }

                // Every child's finish reruns the check. A child that has already finished runs it
                // at once, during construction.
                foreach (var i in instructions) i.GetAwaiter().OnCompleted(CheckAllCompleted);
            }

            private void CheckAllCompleted()
            {
                if (IsCompleted || IsDisposed) return;

                // Once all children have finished, cancellation outranks a fault, and the
                // exception comes from the first faulted child. A child disposed without
                // completing counts as canceled.
                if (_instructions.All(x => x.IsCompleted))
                {
                    if (_instructions.Any(x => x.IsCanceled)) Cancel();
                    else if (_instructions.FirstOrDefault(x => x.IsFaulted) is AwaitableInstruction faulted) SetException(faulted.Exception);
                    else Complete();
                }
            }

            public override void Update(ref UpdateTime time)
            {
                // If the base call cancels this instruction, Dispose has already disposed the
                // children, so this loop finds none.
                base.Update(ref time);
                foreach (var i in Instructions)
                    i.Update(ref time);
            }

            // Disposeしたら子も一緒に
            public override void Dispose()
            {
                foreach (var i in Instructions)
                    i.Dispose();
                base.Dispose();
            }
        }

        private class TaskWaitInstruction : AwaitableInstruction
        {
            public Task Task { get; }

            public TaskWaitInstruction(Task task) : base()
            {
                Task = task ?? throw new ArgumentNullException(nameof(task));

                Task.GetAwaiter().OnCompleted(() =>
                {
                    // Maps the task's end: canceled becomes Cancel, faulted becomes SetException
                    // with the inner exception, otherwise Complete. The guard skips the mapping if
                    // this instruction has already finished.
                    if (IsCompleted || IsDisposed) return;
                    if (Task.IsCanceledRecursively()) Cancel();
                    else if (Task.IsFaulted) SetException(Task.Exception.InnerException ?? Task.Exception);
                    else Complete();
                });
            }
        }

        private class TaskWaitInstruction<T> : AwaitableInstruction<T>
        {
            public Task<T> Task { get; }

            public TaskWaitInstruction(Task<T> task)
            {
                Task = task ?? throw new ArgumentNullException(nameof(task));

                Task.GetAwaiter().OnCompleted(() =>
                {
                    if (IsCompleted || IsDisposed) return;
                    if (Task.IsCanceledRecursively()) Cancel();
                    else if (Task.IsFaulted) SetException(Task.Exception.InnerException ?? Task.Exception);
                    else Complete(Task.Result);
                });
            }
        }

        public static AwaitableInstruction WhenAll(params AwaitableInstruction[] instructions) => new WhenAllInstructions(instructions);

        public static AwaitableInstruction FromTask(Task task) => new TaskWaitInstruction(task);

        public static AwaitableInstruction<T> FromTask<T>(Task<T> task) => new TaskWaitInstruction<T>(task);

        public bool IsCompleted { get; private set; }

        public bool IsCanceled { get; private set; }

        /// <summary>
        /// A fault is recorded only by the presence of Exception.
        /// </summary>
        public bool IsFaulted => Exception != null;

        public Exception Exception { get; private set; }

        /// <summary>
        /// A default token never cancels.
        /// </summary>
        public AwaitableInstruction(CancellationToken ct = new()) => _ct = ct;

        public AwaitableInstructionAwaiter GetAwaiter() => new(this);

        internal void SetContinutionForAwait(Action continuation)
        {
            if (continuation is null)
            {
                throw new ArgumentNullException(nameof(continuation));
            }

            // If already finished, the continuation runs now. Dispose has already invoked and
            // cleared the list, so the continuation is not added to it.
            if (IsCompleted || IsDisposed)
            {
                continuation();
                return;
            }

            // += lets several awaiters wait on the same instruction.
            _continuation += continuation;
        }

        /// <summary>
        /// Throws if already finished. Otherwise Dispose runs the continuations with IsCanceled
        /// set.
        /// </summary>
        public void Cancel()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }

            IsCanceled = true;
            Dispose();
        }

        /// <summary>
        /// Unlike Cancel and Complete, this does not check IsDisposed. Because IsFaulted is now
        /// true, Dispose marks the instruction finished but not canceled.
        /// </summary>
        public void SetException(Exception exception)
        {
            Exception = exception;
            Dispose();
        }

        /// <summary>
        /// IsCompleted is set before Dispose so that Dispose does not mark the instruction as
        /// canceled. Completing twice throws.
        /// </summary>
        protected virtual void Complete()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }

            IsCompleted = true;
            Dispose();
        }

        /// <summary>
        /// Subclasses call this first. A disposed instruction throws, and a cancelled token cancels
        /// the instruction.
        /// </summary>
        public override void Update(ref UpdateTime time)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }

            if (_ct.IsCancellationRequested)
            {
                Cancel();
            }
        }

        public override void Dispose()
        {
            if (IsDisposed) return;
            base.Dispose();

            // Finishing without Complete counts as a cancel unless an exception was recorded.
            if (!IsCompleted)
            {
                IsCompleted = true;
                IsCanceled = !IsFaulted;
            }

            _continuation?.Invoke();
            // Cleared after the call, so each continuation runs only once.
            _continuation = null;
        }
    }

    /// <summary>
    /// Adds a Result that is set before completion.
    /// </summary>
    public abstract class AwaitableInstruction<T> : AwaitableInstruction
    {
        /// <summary>
        /// Hides the base awaiter, so `await` produces a T.
        /// </summary>
        public new AwaitableInstructionAwaiter<T> GetAwaiter() => new AwaitableInstructionAwaiter<T>(this);

        public T Result { get; private set; }

        protected void Complete(T result)
        {
            Result = result;
            Complete();
        }
    }

    public struct AwaitableInstructionAwaiter : INotifyCompletion
    {
        private readonly AwaitableInstruction _instruction;

        internal AwaitableInstructionAwaiter(AwaitableInstruction instruction) => _instruction = instruction;

        public bool IsCompleted => _instruction.IsCompleted;

        public void OnCompleted(Action continuation) => _instruction.SetContinutionForAwait(continuation);

        /// <summary>
        /// Rethrows a stored exception with its original stack trace. A canceled instruction does
        /// not throw.
        /// </summary>
        public void GetResult()
        {
            if (_instruction.IsFaulted)
            {
                ExceptionDispatchInfo.Capture(_instruction.Exception).Throw();
            }
        }
    }

    public struct AwaitableInstructionAwaiter<T> : INotifyCompletion
    {
        private readonly AwaitableInstruction<T> _instruction;

        internal AwaitableInstructionAwaiter(AwaitableInstruction<T> instruction) => _instruction = instruction;

        public bool IsCompleted => _instruction.IsCompleted;

        /// <summary>
        /// A canceled instruction returns the default Result instead of throwing.
        /// </summary>
        public T GetResult()
        {
            if (_instruction.IsFaulted)
            {
                ExceptionDispatchInfo.Capture(_instruction.Exception).Throw();
            }
            return _instruction.Result;
        }

        public void OnCompleted(Action continuation) => _instruction.SetContinutionForAwait(continuation);
    }

    /// <summary>
    /// Lets outside code complete an instruction it hands out. A second SetResult throws
    /// ObjectDisposedException, because Complete checks IsDisposed.
    /// </summary>
    public class AwaitableInstructionCompletionSource
    {
        private readonly AwaitableInstructionImpl _awaitableInstructionImpl = new();

        private class AwaitableInstructionImpl : AwaitableInstruction
        {
            public void SetResult() => Complete();
        }

        public AwaitableInstruction AwaitableInstruction => _awaitableInstructionImpl;

        public void SetResult() => _awaitableInstructionImpl.SetResult();
    }

    public class AwaitableInstructionCompletionSource<T>
    {
        private readonly AwaitableInstructionImpl _awaitableInstructionImpl = new();

        private class AwaitableInstructionImpl : AwaitableInstruction<T>
        {
            public void SetResult(T result) => Complete(result);
        }

        public AwaitableInstruction<T> AwaitableInstruction => _awaitableInstructionImpl;

        public void SetResult(T result) => _awaitableInstructionImpl.SetResult(result);
    }
}
