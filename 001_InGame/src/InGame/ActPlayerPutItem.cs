/*
 * Drops an owned item on the player's tile. If the item is both cursed and equipped, only the
 * cursed message plays and the item stays. The record keeps the item id in both cases.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class ActPlayerPutItem : ActPlayerBase
    {
        private DungeonItem _item;

        public ActPlayerPutItem(Player player, DungeonItem item) : base(player)
        {
            // Only items the player owns are accepted.
            Assert.IsTrue(player.IsOwnItem(item));
            _item = item;
        }

        protected override IEnumerator Run(MainSystem sys)
        {            
            // Equipped cursed items cannot be put down; the act ends after a short wait.
            if (_item.IsCursed && Player.IsEquipItem(_item))
            {
                sys.Play(SoundEffects.PlayerEquipmentCursed);
                sys.Msg.CursedEquipmentItemAction();
                yield return new WaitForSeconds(0.7f);
                yield break;
            }
            
            // The item returned by RemoveItem becomes the field content, created as discovered and
            // passed the player's blindness state.
            var fieldItem = FieldItemFactory.CreateWithDiscovered(Player.RemoveItem(_item), Player.Loc, Player.IsBlindness, true);
            sys.AddFieldItem(fieldItem);          
            sys.Message(string.Format(TermDefinition.DungeonPage.ActPlayerPutItemFormat, MessageManager.MessageItemName(_item)));
            
            yield return new WaitForSeconds(0.3f);
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.PutOwnItem, Player.Dir, _item.Id);
        }
    }
}
