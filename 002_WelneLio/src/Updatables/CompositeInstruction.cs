/*
 * Treats a list of instructions as one: each Update passes the frame on to the live children in
 * insertion order. Disposing the group disposes every child and empties the list.
 */
using GeneratedCommon;
using System;
using System.Collections.Generic;

namespace WelneLio.Updatables
{
    public class CompositeInstruction : ContinualInstruction
    {
        private List<ContinualInstruction> _instructions = new List<ContinualInstruction>();

        public CompositeInstruction(params ContinualInstruction[] instructions)
        {
            // A null array makes AddRange throw ArgumentNullException.
            _instructions.AddRange(instructions);
        }

        public override void Dispose()
        {
            if (IsDisposed) return;
            base.Dispose();
            _instructions.ForEach(x => { if (!x.IsDisposed) x.Dispose(); });
            _instructions.Clear();
        }

        public override void Update(ref UpdateTime time)
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().ToString());

            var list = _instructions;
            // Children that finished since the last frame are pruned before each pass.
            list.RemoveAll(x => x.IsDisposed);
            // The count is taken once, so children added during this pass wait until the next
            // Update.
            var len = list.Count;

            for (var i = 0; i < len; i++)
            {
                var inst = list[i];
                // Skips a child disposed earlier in this pass by a sibling.
                if (inst.IsDisposed) continue;

                inst.Update(ref time);

                // A child may dispose the group, which clears the list. Indexing it any further
                // would then fail.
                if (IsDisposed) break;
            }
        } 

        public void Add(ContinualInstruction instruction)
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().ToString());
            _instructions.Add(instruction);
        }
    }
}
