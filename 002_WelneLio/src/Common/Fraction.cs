using System.Numerics;

namespace WelneLio.Common
{
    /// <summary>
    /// A count out of a total, such as items held out of capacity.
    /// </summary>
    public class Fraction<T> where T : INumberBase<T>
    {
        public T Top { get; }

        public T Bottom { get; }

        public Fraction(T top, T bottom)
        {
            Top = top;
            Bottom = bottom;
        }

        /// <summary>
        /// Top over Bottom, for example 3/20 gives 0.15; 0 when Bottom is zero.
        /// </summary>
        public double ToProgress()
        {
            if (T.IsZero(Bottom)) return 0;
            return double.CreateChecked(Top) / double.CreateChecked(Bottom);
        }
    }
}
