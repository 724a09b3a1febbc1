/*
 * Zaps a wand lying at the player's feet. A visible floor wand is hidden while the shared wand
 * sequence runs, and onPreRemove makes it visible again whenever UseWandInternal invokes it. A
 * wand that was already hidden stays hidden.
 */
using System;
using System.Collections;

namespace InGame {
    public class ActPlayerUseFootWand : ActPlayerUseWandBase {
        private FieldItemContentModel _fieldItem;

        public ActPlayerUseFootWand(Player player, FieldItemContentModel fieldItem, FindFrontResult findResult)
            : base(player, fieldItem.Item, findResult) {
            _fieldItem = fieldItem;
        }

        protected override IEnumerator Run(MainSystem sys) {
            bool visible = _fieldItem.Visible;
            if(visible) {
                _fieldItem.Visible = false;
            }

            Action onPreRemove = () => {
                if(visible) {
                    _fieldItem.Visible = true;
                }
            };
            yield return UseWandInternal(onPreRemove, sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            // Recorded as UseFootItem with no item id.
            return new PlayerActRecord(PlayerActType.UseFootItem, Player.Dir);
        }
    }
}
