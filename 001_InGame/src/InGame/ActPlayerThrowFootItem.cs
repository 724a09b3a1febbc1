/*
 * Throws the item lying at the player's feet through the shared throw sequence.
 */
using System.Collections;

namespace InGame {
    public class ActPlayerThrowFootItem : ActPlayerThrowItemBase {
        private FieldItemContentModel _fieldItem;

        public ActPlayerThrowFootItem(Player player, FieldItemContentModel fieldItem, FindFrontResult findResult, bool isHitFeedInReplay)
            : base(player, fieldItem.Item, findResult, isHitFeedInReplay) {
            _fieldItem = fieldItem;
        }

        protected override IEnumerator Run(MainSystem sys) {
            // Run is not an iterator, so the floor item is removed as soon as Run is called,
            // before the throw coroutine is first advanced.
            sys.RemoveFieldItem(_fieldItem);
            return ThrowItemInternal(sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.ThrowFootItem2, Player.Dir, System.Convert.ToInt32(IsHitFeed));
        }
    }
}
