/*
 * Shows the sleeping message formatted with the player's name, pauses half a second, and records
 * the turn as a Sleep act with the player's current facing.
 */
using BrateVo.DotRike;
using UnityEngine;

namespace InGame {
    public class ActPlayerSleeping : ActPlayerBase {
        public ActPlayerSleeping(Player player)
            : base(player) {
        }

        protected override System.Collections.IEnumerator Run(MainSystem sys) {
            sys.Message(string.Format(TermDefinition.DungeonPage.ActPlayerSleepingFormat, Player.Name));
            yield return new WaitForSeconds(0.5f);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.Sleep, Player.Dir);
        }
    }
}
