/*
 * Base for per-frame work: subclasses implement Update, and an instruction counts as finished once
 * Dispose sets IsDisposed.
 */
using System;

namespace WelneLio.Updatables
{
    public abstract class ContinualInstruction : IUpdatable<UpdateTime>, IDisposable
    {
        public bool IsDisposed { get; private set; }

        public abstract void Update(ref UpdateTime data);

        public virtual void Dispose() => IsDisposed = true;
    }
}
