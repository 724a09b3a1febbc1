using System.Collections.Generic;

namespace GeneratedCommon.Tasks
{
    public static class SequenceExtensions
    {
        /// <summary>
        /// A sequence of the one value.
        /// </summary>
        public static IEnumerable<T> Singleton<T>(this T value)
        {
            yield return value;
        }
    }
}
