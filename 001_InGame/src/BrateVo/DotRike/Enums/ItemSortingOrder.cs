/*
 * Declares no members, so its variables hold bare numbers, defaulting to 0.
 */
namespace BrateVo.DotRike
{
    public enum ItemSortingOrder
    {
    }
}
