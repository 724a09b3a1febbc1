// Stand-in for the PreciseLocale plug-in: the locale of this machine (its current culture).
using System.Globalization;

public static class PreciseLocale
{
    private static RegionInfo Region
    {
        get
        {
            try
            {
                var name = CultureInfo.CurrentCulture.Name;
                return string.IsNullOrEmpty(name) ? null : new RegionInfo(name);
            }
            catch (System.ArgumentException)
            {
                return null;
            }
        }
    }

    /// <summary>The two-letter region code, e.g. "JP"; empty when the culture names no region.</summary>
    public static string GetRegion() => Region?.TwoLetterISORegionName ?? "";
}
