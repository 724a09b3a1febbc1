using System;
using System.Collections.Generic;
using WelneLio.Randoms;

namespace InGame
{
    /// <summary>
    /// Orderings drawn from the game-logic random, so that replays repeat them.
    /// </summary>
    public static class ShuffleExtensions
    {
        /// <summary>
        /// Shuffles the array in place (Fisher-Yates) and returns it.
        /// </summary>
        public static T[] InplaceShuffle<T>(this T[] array, RandomBase random)
        {
            for (var i = array.Length - 1; i > 0; i--)
            {
                var j = random.Next(i + 1);
                var tmp = array[i];
                array[i] = array[j];
                array[j] = tmp;
            }
            return array;
        }

        public static void Shuffle<T>(this T[] array, RandomBase random)
        {
            array.InplaceShuffle(random);
        }

        /// <summary>
        /// Pairs the elements of two sequences up to the end of the shorter one.
        /// </summary>
        public static IEnumerable<TResult> ZipEx<T, U, TResult>(this IEnumerable<T> xs, IEnumerable<U> ys, Func<T, U, TResult> selector)
        {
            using (var x = xs.GetEnumerator())
            using (var y = ys.GetEnumerator())
            {
                while (x.MoveNext() && y.MoveNext())
                {
                    yield return selector(x.Current, y.Current);
                }
            }
        }
    }
}
