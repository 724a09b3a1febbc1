/*
 * Identifies an unidentified inventory item with an identification item that is either owned or
 * lying at the player's feet. A non-null foot field item selects the foot path. That choice
 * decides three things: whether the field item is hidden during Run, whether it is removed from
 * the field or from the inventory, and which record type is written.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 所持鑑定アイテムでアイテムを鑑定する行動.
    /// </summary>
    public class ActPlayerIdentifyItem : ActPlayerUseItemBase
    {
        private DungeonItem _useItem;
        private DungeonItem _targetItem;
        /// <summary>
        /// Null means the identification item comes from the inventory.
        /// </summary>
        private FieldItemContentModel _useFootFieldItem;

        public ActPlayerIdentifyItem(Player player, DungeonItem useItem, DungeonItem targetItem, FieldItemContentModel useFootFieldItem)
            : base(player)
        {
            Assert.IsTrue((int)useItem.SkillId == 2400);
            Assert.IsTrue(targetItem.IsUnidentified);
            _useItem = useItem;
            _targetItem = targetItem;
            _useFootFieldItem = useFootFieldItem;
            // The sealing is cleared at construction for either source.
            player.ClearSealing(useItem.Type.ToSealType());
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            sys.Msg.UseItem(_useItem);
            if (_useFootFieldItem != null)
            {
                // Only hidden here; the field item is actually removed in OnFinished.
                _useFootFieldItem.Visible = false;
            }

            sys.Play(SoundEffects.PlayerMagic);
            yield return Anim_UseItem(_useItem);
            // Captured before identifying so the message can show the old name next to the new
            // one.
            var beforeName = _targetItem.DisplayNameWithColor;
            sys.Play(SoundEffects.EffectGoodness2);
            Player.IdentifyItemDirectly(_targetItem);
            Player.IdentifyItemDirectly(_useItem);
            sys.Msg.IdentifyItem(beforeName, _targetItem);
            yield return new WaitForSeconds(1f);
        }
        
        /// <summary>
        /// Exactly one removal runs: from the field for the foot source, from the inventory
        /// otherwise.
        /// </summary>
        public override void OnFinished(MainSystem sys)
        {
            base.OnFinished(sys);
            if (_useFootFieldItem != null)
            {
                sys.RemoveFieldItem(_useFootFieldItem);                
            }
            else
            {
                Player.RemoveItem(_useItem);
            }
        }
        
        public override PlayerActRecord ToPlayerActRecord()
        {
            // The foot variant records only the target id; the owned variant records both item
            // ids.
            if (_useFootFieldItem != null)
            {
                return new PlayerActRecord(PlayerActType.IdentifyOwnItemByFootItem, Player.Dir, _targetItem.Id);
            }
            else
            {
                return new PlayerActRecord(PlayerActType.IdentifyOwnItemByOwnItem, Player.Dir, _useItem.Id, _targetItem.Id);                
            }
        }
    } 
}
