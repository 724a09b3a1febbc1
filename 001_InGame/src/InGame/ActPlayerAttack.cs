/*
 * Performs the player's plain melee attack on an enemy by delegating to ProcPlayerDirectAttack,
 * and records it as an Attack in the player's facing.
 */
using System.Collections;
using System.Collections.Generic;

using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// プレイヤーの近接攻撃。動く攻撃や特殊攻撃には使わない。
    /// </summary>
    public class ActPlayerAttack : ActPlayerBase
    {
        private Enemy _target;

        public ActPlayerAttack(Player player, Enemy target) : base(player)
        {
            Assert.IsNotNull(target);
            _target = target;
        }

        public override bool IsInvalid()
        {
            // A target already at zero HP or below makes the act invalid before the base checks
            // run.
            if (_target.Hp <= 0)
            {
                return true;
            }
            return base.IsInvalid();
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            return ProcPlayerDirectAttack.Run(Player, _target, sys);
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.Attack, Player.Dir, 0, 0);
        }
    }
}
