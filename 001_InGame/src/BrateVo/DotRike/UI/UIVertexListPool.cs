/*
 * Reuses vertex lists between mesh effects: Get pops a pooled list or creates a new one, and
 * Release clears a list and pushes it back. CountAll counts every list ever created, and
 * CountActive counts those handed out and not yet returned.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
    internal static class UIVertexListPool
    {

        public static int CountAll { get; private set; }
        public static int CountActive { get { return CountAll - CountInactive; } }
        public static int CountInactive { get { return _stack.Count; } }

        private static readonly Stack<List<UnityEngine.UIVertex>> _stack = new Stack<List<UnityEngine.UIVertex>>();


        public static List<UnityEngine.UIVertex> Get()
        {
            return _stack.Count == 0 ? Create() : _stack.Pop();
        }

        private static List<UnityEngine.UIVertex> Create()
        {
            var item = new List<UnityEngine.UIVertex>();
            CountAll++;
            return item;
        }

        public static void Release(List<UnityEngine.UIVertex> element)
        {
            // Compares only with the top of the stack, so it catches a list released twice in a
            // row.
            if (_stack.Count > 0 && ReferenceEquals(_stack.Peek(), element))
                ConditionalDebug.LogError("Internal error. Trying to destroy object that is already released to pool.");
            element.Clear();
            _stack.Push(element);
        }
    }
}
