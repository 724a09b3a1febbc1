/*
 * Zaps a wand from the baggage through the shared wand sequence, passing Stubs.Nop as the
 * pre-remove callback, and records UseOwnItem with the wand's id.
 */
using System.Collections;

namespace InGame {
    public class ActPlayerUseWand : ActPlayerUseWandBase {
        public ActPlayerUseWand(Player player, DungeonItem wandItem, FindFrontResult findResult)
            : base(player, wandItem, findResult) {
        }

        protected override IEnumerator Run(MainSystem sys) {
            return UseWandInternal(Stubs.Nop, sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.UseOwnItem, Player.Dir, WandItem.Id);
        }
    }
}
