using System.Collections.Generic;
using System.Linq;
using WelneLio.Randoms;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A dungeon: its floors (FloorId is the FloorMaster id of floor 1, floor n is FloorId + n - 1),
    /// its rules, and, set by DungeonModel from the save, whether the player has it and what was
    /// achieved in it.
    /// </summary>
    public class DungeonMaster
    {
        public int Id { get; private set; }

        public string DungeonName { get; private set; }

        public string Description { get; private set; }

        public DungeonType DungeonType { get; private set; }

        public int Order { get; private set; }

        public int FloorId { get; private set; }

        public int FloorCount { get; private set; }

        public int MaxContinueCount { get; private set; }

        public int? InitialLevel { get; private set; }

        /// <summary>
        /// The floor whose reaching lets later runs start there; null: none.
        /// </summary>
        public int? CheckpointFloorNumber { get; private set; }

        public bool IsTutorial { get; private set; }

        public bool IsNormal { get; private set; }

        public bool IsTimeAttack { get; private set; }

        public bool IsPuzzle { get; private set; }

        public bool IsBossRush { get; private set; }

        public bool IsOneTime { get; private set; }

        public bool CanBringItem { get; private set; }

        public bool? CanCaptureEnemy { get; private set; }

        /// <summary>
        /// Null: every character may enter.
        /// </summary>
        public IEnumerable<int> ApprovedCharacterIds { get; private set; }

        public Ability BoostAbility { get; private set; }

        public int AccessoryCurseProbability { get; private set; }

        public int WeaponAndShieldCurseProbability { get; private set; }

        public DungeonUnidentifiableItemType UnidentifiableItemType { get; private set; }

        public int? DungeonEnteredHelpId { get; private set; }

        public int? DungeonClearedHelpId { get; private set; }

        public int? NewAdditionHelpId { get; private set; }

        public HelpMaster NewAdditionHelpMaster { get; internal set; }

        public TimeAttackInfo TimeAttackInfo { get; private set; }

        public PlatformId[] AchievementIds { get; private set; }

        public PlatformId[] LeaderboardIds { get; private set; }

        /// <summary>
        /// Percent chance that an item appearing in this dungeon carries a bonus ability.
        /// </summary>
        public int BonusAbilityProbability { get; private set; }

        /// <summary>
        /// Floors per bonus ability rank: floor 1 draws rank 1, floor 1 + FloorsPerBonusAbilityRank
        /// rank 2, and so on.
        /// </summary>
        public int FloorsPerBonusAbilityRank { get; private set; }

        /// <summary>
        /// The dungeon whose first clear opens this one; null: open from the start.
        /// </summary>
        public int? UnlockDungeonMasterId { get; private set; }

        public bool IsUnlocked { get; internal set; }

        public bool IsNew { get; internal set; }

        public Dictionary<DungeonAchievementType, bool> Achievement { get; internal set; }

        internal MasterRepository Repository { get; set; }

        /// <summary>
        /// Draws the bonus ability of an item appearing on a floor, or null when it gets none.
        /// </summary>
        public BonusAbility LotteryAbility(ItemMaster itemMaster, int floor, RandomBase random)
        {
            if (BonusAbilityProbability <= 0 || random.Next(100) >= BonusAbilityProbability)
            {
                return null;
            }
            var rank = 1 + (FloorsPerBonusAbilityRank > 0 ? (floor - 1) / FloorsPerBonusAbilityRank : 0);
            var ability = Repository.DrawBonusAbility(rank, itemMaster, null, random);
            return ability == null ? null : new BonusAbility(rank, ability);
        }
    }

    public class TimeAttackInfo
    {
        public int TargetSeconds { get; private set; }

        public int GiftMasterId { get; private set; }

        public GiftMaster GiftMaster { get; internal set; }
    }
}
