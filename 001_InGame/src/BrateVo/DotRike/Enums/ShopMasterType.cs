/*
 * Shop kinds; ItemGold shares value 0 with Gold.
 */
namespace BrateVo.DotRike
{
    public enum ShopMasterType
    {
        Gold = 0,
        Medal = 1,
        Charge = 2,
        ItemGold = Gold,
    }
}
