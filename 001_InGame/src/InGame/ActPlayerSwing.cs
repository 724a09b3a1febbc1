/*
 * Swings the sword by running ProcPlayerSwing's coroutine to completion and records a Swing act
 * with the player's facing. ShouldSaveInterruptionData is overridden to false.
 */
using System.Collections;

namespace InGame {
    public class ActPlayerSwing : ActPlayerBase {
        public override bool ShouldSaveInterruptionData {
            get { return false; } // 剣を振る時は Section 上で行われるため中断時のデータをセーブしない
        }

        public ActPlayerSwing(Player player)
            : base(player) {
        }

        protected override IEnumerator Run(MainSystem sys) {
            yield return ProcPlayerSwing.Run(Player, sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.Swing, Player.Dir);
        }
    }
}
