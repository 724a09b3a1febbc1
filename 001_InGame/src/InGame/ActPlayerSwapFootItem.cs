/*
 * Exchanges a baggage item with the item lying at the player's feet. A cursed item that is
 * equipped blocks the swap: the act plays the cursed sound and message, waits 0.7 seconds and ends
 * with nothing moved. Otherwise the baggage item leaves the baggage, the floor item joins it, and
 * the old item becomes a new discovered field item at the player's location in place of the old
 * floor item. A message then names both items.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System.Collections;
using UnityEngine;

namespace InGame {
    public class ActPlayerSwapFootItem : ActPlayerBase {
        private int _baggageItemId;
        private FieldItemContentModel _fieldItem;

        public ActPlayerSwapFootItem(Player player, int baggageItemId, FieldItemContentModel fieldItem)
            : base(player) {
            _baggageItemId = baggageItemId;
            _fieldItem = fieldItem;
        }

        protected override IEnumerator Run(MainSystem sys) {
            // Only the id is stored, so the item is looked up when the act runs, not when it is
            // built.
            var item = Player.GetItem(_baggageItemId);
            if (item.IsCursed && Player.IsEquipItem(item)) {
                sys.Play(SoundEffects.PlayerEquipmentCursed);
                sys.Msg.CursedEquipmentItemAction();
                yield return new WaitForSeconds(0.7f);
                yield break;
            }

            // アイテム交換
            Player.RemoveItem(item);
            sys.AddPlayerItem(_fieldItem.Item);

            var newFieldItem = FieldItemFactory.CreateWithDiscovered(item, Player.Loc, Player.IsBlindness);
            sys.RemoveFieldItem(_fieldItem);
            sys.AddFieldItem(newFieldItem);

            var message = string.Format(
                TermDefinition.DungeonPage.ActPlayerSwapFootItemFormat,
                _fieldItem.Item.DisplayNameWithColor,
                item.DisplayNameWithColor
                );
            sys.Message(message);
            yield return new WaitForSeconds(0.5f);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.SwapFootItem, Player.Dir, _baggageItemId);
        }
    }
}
