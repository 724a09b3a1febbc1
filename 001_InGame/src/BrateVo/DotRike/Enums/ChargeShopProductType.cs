/*
 * Kinds of charge shop product, numbered 0 to 2.
 */
namespace BrateVo.DotRike
{
    public enum ChargeShopProductType
    {
        Character = 0,
        HeadgearPack = 1,
        Other = 2,
    }
}
