/*
 * Outcomes of a steal, numbered 0 to 4.
 */
namespace BrateVo.DotRike
{
    public enum StealResultType
    {
        BaggageFull = 0,
        Failure = 1,
        NoItem = 2,
        Normal = 3,
        Success = 4,
    }
}
