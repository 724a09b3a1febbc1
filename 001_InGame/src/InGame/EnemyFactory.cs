/*
 * Builds Enemy objects either fresh from master data or restored from saved interruption data.
 * Both paths create the sprite from the master's ImageId and take animation parameters from the
 * master's attack motion type. Every other field comes from the master in the fresh path and from
 * the saved data in the restore path.
 */
using BrateVo.DotRike;

namespace InGame
{
    public static class EnemyFactory
    {
        /// <summary>
        /// A fresh enemy starts at full HP (current and max both equal the master's Hp) and faces
        /// Down. It has no stolen item, no follow target, and zero exp bonus and offense
        /// correction.
        /// </summary>
        public static Enemy Create(EnemyMaster enemyMaster, Loc loc, GameSettingMasterDungeon settingMaster)
        {
            return new Enemy(
                new HpData(enemyMaster.Hp, enemyMaster.Hp),
                enemyMaster.StrategyId,
                loc,
                Dir.Down,
                stolenItem: null,
                isLooted: false,
                expBonus: 0,
                offenseCorrection: 0,
                followLoc: null,
                ssCharacter: SSCharacter.Create(CharacterType.Enemy, enemyMaster.ImageId),
                animParams: GetAnimationParams(enemyMaster),
                enemyMaster: enemyMaster,
                settingMaster: settingMaster
            );
        }

        /// <summary>
        /// HP, strategy, position, direction and the other state come from the saved data. The
        /// master supplies only the sprite image and animation parameters, and it is kept as a
        /// reference. The stolen item is passed in separately rather than read from the data.
        /// </summary>
        public static Enemy Create(EnemyInterruptionData data, DungeonItem stolenItem, EnemyMaster enemyMaster, GameSettingMasterDungeon settingMaster)
        {
            // A stored FollowLoc of 0 restores as no follow target (null). Any other value is
            // decoded with Loc.From.
            var followLoc = data.FollowLoc != 0 ? (Loc?)Loc.From(data.FollowLoc) : null;
            return new Enemy(
                new HpData(data.Hp, data.MaxHp),
                data.StrategyType,
                Loc.From(data.Loc),
                data.Dir,
                stolenItem: stolenItem,
                isLooted: data.IsLooted,
                expBonus: data.ExpBonus,
                offenseCorrection: data.OffenseCorrection,
                followLoc: followLoc,
                ssCharacter: SSCharacter.Create(CharacterType.Enemy, enemyMaster.ImageId),
                animParams: GetAnimationParams(enemyMaster),
                enemyMaster: enemyMaster,
                settingMaster: settingMaster
            );
        }

        /// <summary>
        /// Maps each attack motion type to a fixed set of animation parameters. Mole and DarkCazuka
        /// fall through to the same values.
        /// </summary>
        static EnemyAnimationParams GetAnimationParams(EnemyMaster enemyMaster)
        {
            switch (enemyMaster.AttackMotionId) {
                case EnemyAttackMotionType.SwodMeele_1: return new EnemyAnimationParams(6, 0, 50);
                case EnemyAttackMotionType.BowGun_1: return new EnemyAnimationParams(0, 0, 80);
                case EnemyAttackMotionType.DoubleSword: return new EnemyAnimationParams(6, 0, 25);
                case EnemyAttackMotionType.Leek: return new EnemyAnimationParams(0, 0, 0);
                case EnemyAttackMotionType.BowGun_2: return new EnemyAnimationParams(10, 0, 80);
                case EnemyAttackMotionType.Ninja: return new EnemyAnimationParams(6, 0, 50);
                case EnemyAttackMotionType.Mole:
                case EnemyAttackMotionType.DarkCazuka: return new EnemyAnimationParams(6, 26, 50);
                case EnemyAttackMotionType.OnCaboo: return new EnemyAnimationParams(6, 0, 0);
                case EnemyAttackMotionType.Fafrotskies: return new EnemyAnimationParams(6, 0, 0);
                case EnemyAttackMotionType.Hand: return new EnemyAnimationParams(10, 0, 0);
            }

            // A motion type not listed above fails the assertion. If execution continues, the
            // enemy gets default-constructed parameters.
            Assert.Fail("invalid attack motion type:{0}", enemyMaster.AttackMotionId);
            return new EnemyAnimationParams();
        }
    }
}
