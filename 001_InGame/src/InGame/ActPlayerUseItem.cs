/*
 * Uses an item from the baggage, optionally on a target item, through the shared use sequence. The
 * escape properties come from the item itself.
 */
using BrateVo.DotRike;
using System.Collections;

namespace InGame {
    public class ActPlayerUseItem : ActPlayerUseItemBase {
        private DungeonItem _item;
        private bool _isForceTurnAroundFront;
        private DungeonItem _targetItem;

        public override bool IsEscape {
            get {
                return _item.IsEscape;
            }
        }

        public override SkillEscapeDungeonType EscapeType {
            get {
                return _item.EscapeType;
            }
        }

        public ActPlayerUseItem(Player player, DungeonItem item, DungeonItem targetItem)
            : base(player) {
            _item = item;
            _isForceTurnAroundFront = item.HasSkill(SkillType.ConfusedChickenNugget); // 幻滅のからあげは必ず目の前を向かいつつ頭を押さえる
            _targetItem = targetItem;
        }

        protected override IEnumerator Run(MainSystem sys) {
            return UseItemInternal(_item, _isForceTurnAroundFront, _targetItem, sys);
        }

        public override void OnFinished(MainSystem sys) {
            // Removal happens here, before base.OnFinished, rather than in Run.
            Player.RemoveItem(_item);
            base.OnFinished(sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            // The false flag selects the baggage record kinds, which carry the item's id.
            return CreatePlayerUseItemActRecord(_item, _targetItem, false);
        }
    }
}
