/*
 * Uses the item lying at the player's feet, optionally on a target item, through the shared use
 * sequence. Its escape properties come from that floor item.
 */
using BrateVo.DotRike;
using System.Collections;
using UnityEngine;

namespace InGame {
    public class ActPlayerUseFootItem : ActPlayerUseItemBase {
        private FieldItemContentModel _fieldItem;
        private bool _isForceTurnAroundFront;
        private DungeonItem _targetItem;

        public override bool IsEscape {
            get {
                return _fieldItem.Item.IsEscape;
            }
        }

        public override SkillEscapeDungeonType EscapeType {
            get {
                return _fieldItem.Item.EscapeType;
            }
        }

        public ActPlayerUseFootItem(Player player, FieldItemContentModel fieldItem, DungeonItem targetItem)
            : base(player) {
            _fieldItem = fieldItem;
            _isForceTurnAroundFront = fieldItem.Item.HasSkill(SkillType.ConfusedChickenNugget); // 幻滅のからあげは必ず目の前を向かいつつ頭を押さえる
            _targetItem = targetItem;
        }

        protected override IEnumerator Run(MainSystem sys) {
            // Run is not an iterator, so the floor item is hidden and removed as soon as Run is
            // called, before the use coroutine starts.
            _fieldItem.Visible = false;
            sys.RemoveFieldItem(_fieldItem);
            return UseItemInternal(_fieldItem.Item, _isForceTurnAroundFront, _targetItem, sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            // The true flag selects the foot-item record kinds.
            return CreatePlayerUseItemActRecord(_fieldItem.Item, _targetItem, true);
        }
    }
}
