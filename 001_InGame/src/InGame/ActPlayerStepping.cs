/*
 * Starts the stepping animation toward the current facing and ends at once without waiting for it.
 * The record stores Stepping plus the facing.
 */
using System.Collections;

namespace InGame {
    public class ActPlayerStepping : ActPlayerBase {
        public ActPlayerStepping(Player player)
            : base(player) {
        }

        protected override IEnumerator Run(MainSystem sys) {
            Player.PlayStepping(Player.Dir);
            yield break;
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.Stepping, Player.Dir);
        }
    }
}
