using WelneLio.Randoms;

namespace BrateVo.DotRike
{
    public static class ItemMasterExtensions
    {
        /// <summary>
        /// The value of a newly appearing item: drawn from MinValue to MaxValue of its master.
        /// </summary>
        public static int CalcItemValue(ItemMaster itemMaster, RandomBase random)
        {
            if (itemMaster.MaxValue <= itemMaster.MinValue)
            {
                return itemMaster.MinValue;
            }
            return random.Next(itemMaster.MinValue, itemMaster.MaxValue + 1);
        }
    }
}
