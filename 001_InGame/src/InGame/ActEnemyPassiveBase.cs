/*
 * Base for passive enemy acts, which fixes their consumed act count at zero.
 */
namespace InGame
{
    public abstract class ActEnemyPassiveBase : ActEnemyBase
    {
        public override int ConsumptionActCount { get { return 0; } }

        protected ActEnemyPassiveBase(Enemy enemy) : base(enemy)
        {
        }
    }
}
