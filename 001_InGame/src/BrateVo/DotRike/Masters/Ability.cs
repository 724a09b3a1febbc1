namespace BrateVo.DotRike
{
    /// <summary>
    /// A passive ability of an item, enemy, character or dungeon boost, with its strength.
    /// </summary>
    public class Ability
    {
        public AbilityType Id { get; private set; }

        public int Value { get; set; }

        public Ability(AbilityType id, int value)
        {
            Id = id;
            Value = value;
        }

        /// <summary>
        /// The killer ability against an enemy type, or null for a type without one.
        /// </summary>
        public static AbilityType? GetEnemyKillerAbilityType(EnemyType enemyType)
        {
            switch (enemyType)
            {
                case EnemyType.Beast: return AbilityType.BeastKiller;
                case EnemyType.DemiHuman: return AbilityType.DemiHumanKiller;
                case EnemyType.Devil: return AbilityType.DevilKiller;
                case EnemyType.Dragon: return AbilityType.DragonKiller;
                case EnemyType.Inorganic: return AbilityType.InorganicKiller;
                case EnemyType.Plant: return AbilityType.PlantKiller;
                case EnemyType.Slime: return AbilityType.SlimeKiller;
            }
            return null;
        }

        /// <summary>
        /// The protector ability against an enemy type, or null for a type without one.
        /// </summary>
        public static AbilityType? GetEnemyProtectorAbilityType(EnemyType enemyType)
        {
            switch (enemyType)
            {
                case EnemyType.Beast: return AbilityType.BeastProtector;
                case EnemyType.DemiHuman: return AbilityType.DemiHumanProtector;
                case EnemyType.Devil: return AbilityType.DevilProtector;
                case EnemyType.Dragon: return AbilityType.DragonProtector;
                case EnemyType.Inorganic: return AbilityType.InorganicProtector;
                case EnemyType.Plant: return AbilityType.PlantProtector;
                case EnemyType.Slime: return AbilityType.SlimeProtector;
            }
            return null;
        }
    }
}
