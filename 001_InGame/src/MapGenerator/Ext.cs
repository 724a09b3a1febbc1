/*
 * Adds MinBy and MaxBy, which fold a sequence with Aggregate and keep the element with the
 * smallest or largest key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MapGenerator
{
    public static class Ext
    {
        /// <summary>
        /// On equal keys both methods keep the later element, and an empty sequence makes Aggregate
        /// throw InvalidOperationException.
        /// </summary>
        public static T MinBy<T, U>(this IEnumerable<T> xs, Func<T, U> key)
            where U : IComparable<U>
        {
            return xs.Aggregate((a, b) => key(a).CompareTo(key(b)) >= 0 ? b : a);
        }

        public static T MaxBy<T, U>(this IEnumerable<T> xs, Func<T, U> key)
            where U : IComparable<U>
        {
            return xs.Aggregate((a, b) => key(a).CompareTo(key(b)) <= 0 ? b : a);
        }
    }
}
