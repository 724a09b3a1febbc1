namespace BrateVo.DotRike
{
    public static class ItemCategoryTypeExtensions
    {
        /// <summary>
        /// The seal a category of item keeps while it is not used (None for categories without one).
        /// </summary>
        public static SealType ToSealType(this ItemCategoryType type)
        {
            switch (type)
            {
                case ItemCategoryType.Weapon: return SealType.Weapon;
                case ItemCategoryType.Shield: return SealType.Shield;
                case ItemCategoryType.Food: return SealType.Food;
                case ItemCategoryType.Potion: return SealType.Potion;
                case ItemCategoryType.Magic: return SealType.Magic;
                case ItemCategoryType.Wand: return SealType.Wand;
            }
            return SealType.None;
        }

        /// <summary>
        /// Whether items of the category are worn: weapons, shields, arrows and accessories.
        /// </summary>
        public static bool CanEquip(this ItemCategoryType type)
        {
            switch (type)
            {
                case ItemCategoryType.Weapon:
                case ItemCategoryType.Shield:
                case ItemCategoryType.Arrow:
                case ItemCategoryType.Accessory:
                    return true;
            }
            return false;
        }
    }

    public static class StatusTypeExtensions
    {
        /// <summary>
        /// The ability that guards against a status ailment, or null when none does.
        /// </summary>
        public static AbilityType? ToGuardAbilityType(this StatusType statusType)
        {
            switch (statusType)
            {
                case StatusType.Blindness: return AbilityType.BlindnessInvalidity;
                case StatusType.Deepsleep: return AbilityType.DeepSleepInvalidity;
                case StatusType.Confusion: return AbilityType.ConfusionInvalidity;
                case StatusType.Accelerating: return AbilityType.DoubleSpeedInvalidity;
                case StatusType.Decelerating: return AbilityType.HalfSpeedInvalidity;
                case StatusType.Poison:
                case StatusType.PersistentPoison: return AbilityType.PoisonInvalidity;
                case StatusType.Seal: return AbilityType.SealInvalidity;
            }
            return null;
        }
    }

    public static class DungeonResultTypeExtensions
    {
        /// <summary>
        /// Whether the run ended as runs do: cleared, fallen, or fallen with its items salvaged; not
        /// a value outside these, such as the 0 the enum leaves free (a stored result read without
        /// its type).
        /// </summary>
        public static bool IsNormalResult(this DungeonResultType resultType)
        {
            return resultType == DungeonResultType.Win || resultType == DungeonResultType.Lose || resultType == DungeonResultType.Save;
        }
    }
}
