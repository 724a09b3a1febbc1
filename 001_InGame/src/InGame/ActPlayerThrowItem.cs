/*
 * Throws an item from the player's baggage. Whether it is a cursed, equipped item is decided once,
 * in the constructor. Such an item is not thrown: only the cursed sound and message play, with a
 * 0.7 second wait, and the item stays in the baggage. Otherwise the shared throw runs, and
 * OnFinished removes the item from the baggage before the base finish logic.
 */
using BrateVo.DotRike.ResourceModel;
using System.Collections;
using UnityEngine;

namespace InGame {
    public class ActPlayerThrowItem : ActPlayerThrowItemBase {
        private readonly bool _isCursedEquipmentItem;

        public ActPlayerThrowItem(Player player, DungeonItem item, FindFrontResult findResult, bool isHitFeedInReplay)
            : base(player, item, findResult, isHitFeedInReplay) {
            _isCursedEquipmentItem = item.IsCursed && Player.IsEquipItem(item);
        }

        protected override IEnumerator Run(MainSystem sys) {
            if (_isCursedEquipmentItem) {
                sys.Play(SoundEffects.PlayerEquipmentCursed);
                sys.Msg.CursedEquipmentItemAction();
                yield return new WaitForSeconds(0.7f);
                yield break;
            }

            yield return ThrowItemInternal(sys);
        }

        public override void OnFinished(MainSystem sys) {
            if (!_isCursedEquipmentItem) {
                Player.RemoveItem(Item);
            }

            base.OnFinished(sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.ThrowOwnItem2, Player.Dir, Item.Id, System.Convert.ToInt32(IsHitFeed));
        }
    }
}
