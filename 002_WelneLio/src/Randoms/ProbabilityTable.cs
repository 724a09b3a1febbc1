using System.Collections.Generic;
using System.Linq;

namespace WelneLio.Randoms
{
    /// <summary>
    /// Weighted choice. An item that is an IProbability weighs its Probability; any other item
    /// weighs 1.
    /// </summary>
    public static class ProbabilityTable
    {
        /// <summary>
        /// One item, each with the chance of its weight over the total; default(T) when there are
        /// no items or no weight at all.
        /// </summary>
        public static T Choose<T>(IEnumerable<T> items, RandomBase random)
        {
            var candidates = items.Select(x => (Item: x, Weight: WeightOf(x))).Where(x => x.Weight > 0).ToArray();
            var total = candidates.Sum(x => (long)x.Weight);
            if (total == 0) return default(T);

            var point = (long)(random.NextDouble() * total);
            foreach (var c in candidates)
            {
                if (point < c.Weight) return c.Item;
                point -= c.Weight;
            }
            return candidates[candidates.Length - 1].Item;
        }

        private static int WeightOf<T>(T item)
        {
            return item is IProbability p ? p.Probability : 1;
        }
    }

    /// <summary>
    /// An item that carries its own weight for ProbabilityTable.
    /// </summary>
    public interface IProbability
    {
        int Probability { get; }
    }
}
