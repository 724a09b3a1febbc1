/*
 * Tests whether numerator / denominator is at or below a percent threshold, in float: with 50, 1/2
 * passes and 3/5 fails.
 */
using UnityEngine;

namespace InGame
{
	public class ThresholdChecker
	{
		float _threshold;

		public ThresholdChecker(int percent)
		{
			_threshold = percent / 100.0f;
		}

		public bool EqualOrLessThan(int numerator, int denominator)
		{
			Assert.IsTrue(denominator > 0);
			return ((1.0f * numerator) / denominator) <= _threshold;
		}
	}
}
