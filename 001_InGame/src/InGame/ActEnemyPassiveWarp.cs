/*
 * Runs an enemy's warp by returning MainSystem.Warp's coroutine directly as this act's Run.
 */
using System.Collections;
using System.Collections.Generic;

namespace InGame
{
    /// <summary>
    /// 敵のワープ行動
    /// </summary>
    public class ActEnemyPassiveWarp : ActEnemyPassiveBase
    {
        public ActEnemyPassiveWarp(Enemy enemy) : base(enemy)
        {
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            return sys.Warp(Enemy);
        }
    }
}
