/*
 * Counts steps from a starting value and signals when the counter lands on one of the given drop
 * counts.
 */
using System.Linq;

namespace InGame
{
    /// <summary>
    /// どのタイミングでエネミーを持ち帰るかを制御するためのクラス
    /// </summary>
    public class EnemyCrystalDropCountdownManager
    {
        private int[] _dropCounts;

        /// <summary>
        /// カウンター
        /// </summary>
        public int Counter { get; private set; }

        /// <summary>
        /// エネミーの撃破数・撃破した瞬間のカウンターを格納し、どの瞬間にクリスタル化するかを管理するEnemyCrystalDropCountdownManagerクラスを初期化する。
        /// dropCountsは特定の数になったかどうか検知するだけなので、重複防止などたぶんしない
        /// </summary>
        /// <param name="dropCounts"></param>
        /// <param name="initialCounter"></param>
        public EnemyCrystalDropCountdownManager(System.Collections.Generic.IEnumerable<int> dropCounts,
            int initialCounter)
        {
            _dropCounts = dropCounts.EmptyIfNull().ToArray();
            Counter = initialCounter;
        }

        /// <summary>
        /// カウンターを増加させ、増加させた値がクリスタル化する値だったらtrueを返す。
        /// </summary>
        /// <returns></returns>
        public bool Step()
        {
            Counter++;
            // The counter is raised before the check: with initialCounter 0 and drop counts {3},
            // the third Step returns true. Duplicate counts are harmless, and values already
            // passed never fire.
            return System.Array.IndexOf(_dropCounts, Counter) != -1;
        }
    }
}
