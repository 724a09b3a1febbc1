/*
 * Splits an enemy into a clone at a given cell. Run picks the clone's enemy master id according to
 * the enemy's strategy type. If an id is found, it calls MainSystem.DivideEnemy with that id, the
 * destination and a heal flag, which is false only for the two fish split strategies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelneLio.Randoms;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 敵の分裂行動で対象エネミーを指定したエネミーへ分裂させる
    /// </summary>
    public class ActEnemyPassiveDivision : ActEnemyPassiveBase
    {
        private Loc _divisionDestinationLoc;

        public ActEnemyPassiveDivision(Enemy enemy, Loc divisionDestinationLoc) : base(enemy)
        {
            _divisionDestinationLoc = divisionDestinationLoc;
        }

        /// <summary>
        /// Draws one id from the enemy's strategy rest values with the game's random source,
        /// treating a null list as empty. The id is returned only if a master with that id exists;
        /// otherwise the result is null.
        /// </summary>
        int? CalcQuadSlimeCloneEnemyMasterId(MasterGetter masterGetter, RandomBase random)
        {
            var id = Utils.ChooseWithCandidates(Enemy.StrategyRestValues.EmptyIfNull().ToArray(), random);
            if (id.HasValue)
            {
                var master = masterGetter.FindEnemyMaster(id.Value);
                if (master != null)
                {
                    return master.Id;
                }
            }
            return null;
        }

        int? CalcCloneEnemyMasterId(MasterGetter masterGetter, RandomBase random)
        {
            // Divide and QuadSlime draw a random candidate id, MagicSplit clones the enemy's own
            // id, and the two fish splits use StrategyValue2. Any other strategy yields null, so
            // Run skips the division.
            switch (Enemy.StrategyType)
            {
                case StrategyType.Divide:
                case StrategyType.QuadSlime:
                    return CalcQuadSlimeCloneEnemyMasterId(masterGetter, random);
                case StrategyType.MagicSplit:
                    return Enemy.Id;
                case StrategyType.MAYU_FISH_SPLIT:
                case StrategyType.KATSU_FISH_SPLIT:
                    return Enemy.StrategyValue2;
            }
            return null;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            var cloneEnemyId = CalcCloneEnemyMasterId(sys.MasterGetter, sys.Random);
            if (cloneEnemyId.HasValue)
            {
                var isHeal = Enemy.StrategyType != StrategyType.MAYU_FISH_SPLIT && Enemy.StrategyType != StrategyType.KATSU_FISH_SPLIT;
                yield return sys.DivideEnemy(Enemy, cloneEnemyId.Value, _divisionDestinationLoc, isHeal);
            }
        }
    }
}
