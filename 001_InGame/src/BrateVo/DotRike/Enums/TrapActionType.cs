/*
 * Trap actions: Close 0, Fire 1.
 */
namespace BrateVo.DotRike
{
    public enum TrapActionType
    {
        Close = 0,
        Fire = 1,
    }
}
