using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sequence helpers that treat null as empty. Global, since callers in every namespace use them.
/// </summary>
public static class NullSafeEnumerableExtensions
{
    public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
    {
        return source ?? Enumerable.Empty<T>();
    }

    /// <summary>
    /// The sequence with the item added at its end, or the sequence alone when the item is null.
    /// </summary>
    public static IEnumerable<T> ConcatOrEmpty<T>(this IEnumerable<T> source, T item)
    {
        return item == null ? source : source.Concat(new[] { item });
    }
}
