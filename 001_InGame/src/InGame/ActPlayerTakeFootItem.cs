/*
 * Picks up the floor item without overriding Run. The pickup happens in OnFinished, after the base
 * finish logic has run, through the inherited TakeFieldItem helper.
 */
namespace InGame {
    public class ActPlayerTakeFootItem : ActPlayerBase {
        private FieldItemContentModel _fieldItem;

        public ActPlayerTakeFootItem(Player player, FieldItemContentModel fieldItem)
            : base(player) {
            _fieldItem = fieldItem;
        }

        public override void OnFinished(MainSystem sys) {
            base.OnFinished(sys);
            TakeFieldItem(_fieldItem, sys);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return new PlayerActRecord(PlayerActType.TakeFootItem, Player.Dir);
        }
    }
}
