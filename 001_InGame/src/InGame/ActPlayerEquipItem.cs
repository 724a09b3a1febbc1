/*
 * Equips or removes an owned item on the player. Run calls the equip method for the item's
 * category and plays a sound chosen by the result. A sword, shield or accessory that was
 * unidentified before equipping is identified directly when it ends up equipped. Run then shows
 * the result message, waits, and the act is recorded as using an owned item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// プレイヤーがアイテムを装備・装着する行動
    /// </summary>
    public class ActPlayerEquipItem : ActPlayerBase
    {
        private DungeonItem _item;

        public ActPlayerEquipItem(Player player, DungeonItem item) : base(player)
        {
            Assert.IsTrue(player.IsOwnItem(item));
            _item = item;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // The unidentified flag is read before equipping, so the reveal step below works from
            // the state the item had beforehand.
            bool itemUnknown = _item.IsUnidentified;

            // 装備実行
            EquipResult equipResult = EquipResult.Equipped;
            switch (_item.Type)
            {
                case ItemCategoryType.Sword:
                    equipResult = Player.EquipWeapon(_item);
                    break;
                case ItemCategoryType.Shield:
                    equipResult = Player.EquipShield(_item);
                    break;
                case ItemCategoryType.Accessory:
                    equipResult = Player.EquipAccessory(_item);
                    break;
                case ItemCategoryType.Arrow:
                    equipResult = Player.EquipArrow(_item);
                    break;
                default:
                    Assert.Fail("装備できないアイテムタイプ:{0}", _item.Type);
                    break;
            }

            // 効果音
            switch (equipResult)
            {
                case EquipResult.Equipped:
                    sys.Play(_item.IsAccessory ? SoundEffects.PlayerEquipAccessories : SoundEffects.PlayerEquipment);
                    break;
                case EquipResult.Removed:
                    sys.Play(_item.IsAccessory ? SoundEffects.PlayerRemoveAccessories : SoundEffects.PlayerRemoveEquipment);
                    break;
                case EquipResult.EquippedCursed:
                case EquipResult.CannotRemoveForCursed:
                    sys.Play(SoundEffects.PlayerEquipmentCursed);
                    break;
            }

            // 未識別ならば完全識別する
            // アイテムを装備物扱いして着用したら判明する
            switch (_item.Type)
            {
                case ItemCategoryType.Sword:
                case ItemCategoryType.Shield:
                case ItemCategoryType.Accessory:
                    if (itemUnknown)
                    {
                        if ((equipResult == EquipResult.Equipped || equipResult == EquipResult.EquippedCursed) &&
                                RevealUnidentifiedItem(_item, ItemIdentificationState.DirectlyTaken, null, sys))
                        {
                            // The short pause happens only when a reveal message was actually
                            // shown.
                            yield return new WaitForSeconds(0.2f);
                        }
                    }
                    break;
            }

            sys.Msg.EquipItem(_item, equipResult);

            yield return new WaitForSeconds(0.3f);
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.UseOwnItem, Player.Dir, _item.Id, 0);
        }
    }
}
