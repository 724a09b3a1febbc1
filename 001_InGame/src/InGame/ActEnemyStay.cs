/*
 * Keeps an enemy in place for its act; when a facing is given it turns the enemy that way and
 * restarts its walk animation, and with no facing it does nothing. Interruption data is not saved
 * for this act.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 敵が動かない。向きだけ変更する。
    /// </summary>
    public class ActEnemyStay : ActEnemyBase
    {
        private Nullable<Dir> _dir;

        public override bool ShouldSaveInterruptionData { get { return false; } }

        public ActEnemyStay(Enemy enemy, Nullable<Dir> dir = null) : base(enemy)
        {
            _dir = dir;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            if (_dir.HasValue)
            {
                Enemy.UpdateDir(_dir.Value);
                Enemy.PlayWalk();
            }
            yield break;
        }
    }
}
