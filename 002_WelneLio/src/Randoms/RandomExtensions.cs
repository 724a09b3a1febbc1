using System.Collections.Generic;

namespace WelneLio.Randoms
{
    public static class RandomExtensions
    {
        /// <summary>
        /// One item of the list, each equally likely.
        /// </summary>
        public static T Choose<T>(this RandomBase random, IList<T> list)
        {
            return list[random.Next(list.Count)];
        }
    }
}
