/*
 * Tip categories; only DefaultHint, value 0, exists.
 */
namespace BrateVo.DotRike
{
    public enum TipsCategory
    {
        DefaultHint = 0,
    }
}
