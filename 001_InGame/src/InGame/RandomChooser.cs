/*
 * Copies the candidates into an array once. Each Choose call then picks from all of them, or only
 * from those passing the filter, using the caller's random source.
 */
using System;
using System.Linq;
using WelneLio;
using WelneLio.Randoms;

namespace InGame {
	/// <summary>
	/// 候補の中からランダムに1つ選ぶクラス
	/// </summary>
	public class RandomChooser<T> {
		private readonly T[] _candidates;

		public RandomChooser(System.Collections.Generic.IEnumerable<T> xs) {
			Assert.IsTrue(xs.Any());
			_candidates = xs.ToArray();
		}

		public T Choose(RandomBase random) {
			return _candidates.Choose(random);
		}

		public T Choose(Func<T, bool> pred, RandomBase random) {
			return ProbabilityTable.Choose(_candidates.Where(pred), random);
		}
	}
}
