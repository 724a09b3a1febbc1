using System.Globalization;

namespace WelneLio
{
    public static class FormatExtensions
    {
        /// <summary>
        /// A rate as a percentage, for example 0.0125 with 1 digit gives "1.3%".
        /// </summary>
        public static string ToPercentage(this double rate, int digits)
        {
            return (rate * 100).ToString("F" + digits, CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>
        /// The number padded with zeros to the width, for example 7 with width 3 gives "007".
        /// </summary>
        public static string ToZeroPadding(this int value, int width)
        {
            return value.ToString("D" + width, CultureInfo.InvariantCulture);
        }
    }
}
