/*
 * Selling kinds: Normal 0, Once 1.
 */
namespace BrateVo.DotRike
{
    public enum SellingType
    {
        Normal = 0,
        Once = 1,
    }
}
