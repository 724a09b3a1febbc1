using WelneLio.Randoms;

namespace BrateVo.DotRike
{
    /// <summary>
    /// One candidate of the bonus ability lottery: an ability an item of a category may get at a
    /// rank, with its weight.
    /// </summary>
    public class BonusAbilityMaster : IProbability
    {
        public int Rank { get; private set; }

        public ItemCategoryType ItemCategory { get; private set; }

        public AbilityType AbilityId { get; private set; }

        public int Value { get; private set; }

        public int Probability { get; private set; }
    }
}
