/*
 * Base for trap acts. Each one holds a FieldTrap, which the assert requires to be non-null, and
 * reports zero through ConsumptionActCount.
 */
namespace InGame {
    public abstract class ActPlayerTrapBase : ActPlayerBase {
        public FieldTrap FieldTrap { get; private set; }

        public override int ConsumptionActCount {
            get { return 0; }
        }

        public ActPlayerTrapBase(Player player, FieldTrap fieldTrap)
            : base(player) {
            Assert.IsNotNull(fieldTrap);
            FieldTrap = fieldTrap;
        }
    }
}
