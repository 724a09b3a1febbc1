/*
 * Uses an identification item from the inventory on an unidentified item at the player's feet. A
 * message and animation play, then both items become identified. The used item leaves the
 * inventory only after the act finishes.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 足元アイテムを鑑定する行動.
    /// </summary>
    public class ActPlayerIdentifyFootItem : ActPlayerUseItemBase
    {
        private DungeonItem _useItem;
        private FieldItemContentModel _targetFootFieldItem;

        public ActPlayerIdentifyFootItem(Player player, DungeonItem useItem, FieldItemContentModel targetFootFieldItem)
            : base(player)
        {
            // Only items with skill 2400 are accepted, and the foot item must still be
            // unidentified.
            Assert.IsTrue((int)useItem.SkillId == 2400);
            Assert.IsTrue(targetFootFieldItem.Item.IsUnidentified);
            _useItem = useItem;
            _targetFootFieldItem = targetFootFieldItem;
            // The sealing for this item type is cleared at construction, before Run plays.
            player.ClearSealing(useItem.Type.ToSealType());
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            sys.Msg.UseItem(_useItem);
            sys.Play(SoundEffects.PlayerMagic);
            yield return Anim_UseItem(_useItem);
            // The old name is captured before identifying, so the message can show both the old
            // and the new name.
            var beforeName = _targetFootFieldItem.Item.DisplayNameWithColor;
            sys.Play(SoundEffects.EffectGoodness2);
            Player.IdentifyItemDirectly(_targetFootFieldItem.Item);
            // The used item is identified as well.
            Player.IdentifyItemDirectly(_useItem);
            sys.Msg.IdentifyItem(beforeName, _targetFootFieldItem.Item);
            yield return new WaitForSeconds(1f);
        }
        
        public override void OnFinished(MainSystem sys)
        {
            base.OnFinished(sys);
            // Removed in OnFinished, after the base handling, not during Run.
            Player.RemoveItem(_useItem);
        }
        
        public override PlayerActRecord ToPlayerActRecord()
        {
            return new PlayerActRecord(PlayerActType.IdentifyFootItemByOwnItem, Player.Dir, _useItem.Id);
        }
    }
    
}
