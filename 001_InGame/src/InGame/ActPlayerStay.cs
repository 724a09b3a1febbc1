/*
 * Does nothing on its turn: Run ends at once, yet the act is still recorded as Stay with the
 * player's facing.
 */
using System.Collections;

namespace InGame {
    public class ActPlayerStay : ActPlayerBase {
        public ActPlayerStay(Player player)
            : base(player) {
        }

        protected override IEnumerator Run(MainSystem sys) {
            yield break;
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.Stay, Player.Dir);
        }
    }
}
