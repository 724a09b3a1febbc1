/*
 * Shared no-op Action and cached empty arrays, so callers avoid allocating fresh empty instances.
 */
using System;

namespace InGame
{
    public static class Stubs
    {
        public static readonly Action Nop = () => { };

        public static T[] Empty<T>()
        {
            return EmptyArray<T>.Value;
        }

        /// <summary>
        /// Each closed generic type holds its own static array, so every element type T gets
        /// exactly one cached empty array.
        /// </summary>
        static class EmptyArray<T>
        {
            public static readonly T[] Value = new T[] { };
        }
    }
}
