using System.Globalization;

/// <summary>
/// Number formats for the screens. Global, since callers in every namespace use them.
/// </summary>
public static class NumberFormatExtensions
{
    /// <summary>
    /// The number with thousands separators, for example 1200 gives "1,200".
    /// </summary>
    public static string ToSeparateString(this long value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static string ToSeparateString(this int value) => ((long)value).ToSeparateString();
}
