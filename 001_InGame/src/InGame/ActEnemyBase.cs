/*
 * Base for acts whose actor is an Enemy; it exposes the enemy as that type and always asks for
 * interruption data to be saved.
 */
namespace InGame
{
    public abstract class ActEnemyBase : Act
    {
        public Enemy Enemy { get; private set; }

        public override bool ShouldSaveInterruptionData
        {
            // 敵キャラ専用
            get { return true; }
        }

        public ActEnemyBase(Enemy enemy) : base(enemy)
        {
            Enemy = enemy;
        }
    }
}
