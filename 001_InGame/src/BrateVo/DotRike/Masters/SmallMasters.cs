namespace BrateVo.DotRike
{
    public class LanguageMaster
    {
        public LanguageCode Code { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>
    /// The words unidentified items are called by.
    /// </summary>
    public class AliasMaster
    {
        public string[] Aliases { get; private set; }
    }

    public class PlayerExpMaster
    {
        public int Level { get; private set; }

        /// <summary>
        /// Total experience needed to reach the level.
        /// </summary>
        public int Exp { get; private set; }

        public int AttackBaseValue { get; private set; }
    }

    /// <summary>
    /// An item an enemy may drop when defeated, with its per-myriad chance.
    /// </summary>
    public class EnemyDropItemMaster
    {
        public int EnemyId { get; private set; }

        public int ItemId { get; private set; }

        public int Probability { get; private set; }
    }

    /// <summary>
    /// One entry of the text table: the text shown for a key such as "Common.Close".
    /// </summary>
    public class TermDefinitionMaster
    {
        public string Key { get; private set; }

        public string DisplayTerm { get; private set; }
    }

    public class GalleryReward
    {
        public int GiftMasterId { get; private set; }

        public GiftMaster GiftMaster { get; internal set; }

        /// <summary>
        /// Gallery entries (or tamed monsters) needed for the reward.
        /// </summary>
        public int Count { get; private set; }
    }

    /// <summary>
    /// A squall warning: after ActionCount actions on a floor the message shows, and with
    /// IsMoveNextFloor the player is blown to the next floor.
    /// </summary>
    public class ActionLimitInfo
    {
        public int ActionCount { get; private set; }

        public bool IsMoveNextFloor { get; private set; }

        public string Message { get; private set; }
    }

    /// <summary>
    /// A floor guardian that appears after OccurrenceTurn turns on a floor.
    /// </summary>
    public class GuardianEvent
    {
        public int OccurrenceTurn { get; private set; }

        public string Message { get; private set; }

        public int? GuardianEnemyMasterId { get; private set; }
    }
}
