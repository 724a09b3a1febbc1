/*
 * Picks floor enemy ids by weighted random choice, using each FloorEnemyMaster's Probability. It
 * also prebuilds chosen enemies into an EnemyStocker for later popping. Weights are fixed at
 * construction. If they sum to zero or less, random picking and random stocking do nothing.
 */
using BrateVo.DotRike;
using System;
using System.Linq;

namespace InGame
{
    public class PopupEnemyManager : IDisposable
    {
        FloorEnemyMaster[] _floorEnemyMasters;
        int[] _weights;
        bool _isInvalidWeights;

        EnemyStocker _enemyStocker;

        public int EnemyStockCount => _enemyStocker.StockCount;
        public int EnemyPopupTurns { get; private set; }

        public PopupEnemyManager(FloorEnemyMaster[] floorEnemyMasters, int enemyPopupTurns)
        {
            _floorEnemyMasters = floorEnemyMasters;
            // Clamped so the turn count is at least 1; for example, 0 or -3 becomes 1.
            EnemyPopupTurns = Math.Max(1, enemyPopupTurns);
            _weights = floorEnemyMasters.Select(e => e.Probability).ToArray();
            _isInvalidWeights = _weights.Sum() <= 0;
            _enemyStocker = new EnemyStocker();
        }

        public void Dispose()
        {
            _enemyStocker.Dispose();
        }

        /// <summary>
        /// _weights is built in the same order as _floorEnemyMasters, so the chosen index maps
        /// straight to a floor entry.
        /// </summary>
        int ChoicePopupEnemyId(WelneLio.Randoms.RandomBase random)
        {
            var index = GameUtils.ChooseWithProbability(_weights, random);
            return _floorEnemyMasters[index].EnemyId;
        }

        public int[] PickUpPopupEnemyIds(int nenemies, WelneLio.Randoms.RandomBase random)
        {
            if (_isInvalidWeights) {
                return Stubs.Empty<int>();
            }
            // Makes nenemies independent draws, so the same id can appear more than once.
            return Extensions.RepeatFunc(nenemies, () => ChoicePopupEnemyId(random)).ToArray();
        }

        public void StockPopupEnemy(System.Collections.Generic.IEnumerable<EnemyMaster> enemyMasters, WelneLio.Randoms.RandomBase random, GameSettingMasterDungeon settingMaster)
        {
            if (_isInvalidWeights) {
                return;
            }

            var enemyId = ChoicePopupEnemyId(random);
            var enemyMaster = enemyMasters.FirstOrDefault(x => x.Id == enemyId);
            // An id with no matching master, or a boss or quad master, is skipped, so the stock
            // stays unchanged.
            if (enemyMaster != null && !enemyMaster.IsBoss && !enemyMaster.IsQuad) {
                _enemyStocker.Stock(enemyMaster, settingMaster);
            }
        }

        /// <summary>
        /// Skips both the random choice and the boss and quad filter.
        /// </summary>
        public void StockPopupEnemy(EnemyMaster enemyMaster, GameSettingMasterDungeon settingMaster)
        {
            Assert.IsNotNull(enemyMaster);
            _enemyStocker.Stock(enemyMaster, settingMaster);
        }

        public Enemy PopEnemy()
        {
            return _enemyStocker.Pop();
        }
    }
}
