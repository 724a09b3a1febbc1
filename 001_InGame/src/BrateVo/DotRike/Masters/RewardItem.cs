namespace BrateVo.DotRike
{
    /// <summary>
    /// An item given by a gift, a product or a shop row, with its value (count of gold, medals,
    /// tickets or arrows, correction of equipment).
    /// </summary>
    public class RewardItem
    {
        public int ItemMasterId { get; private set; }

        public ItemMaster ItemMaster { get; internal set; }

        public int Value { get; private set; }
    }
}
