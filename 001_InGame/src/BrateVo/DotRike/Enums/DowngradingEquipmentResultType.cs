/*
 * Outcomes of downgrading equipment; None is 0, the default.
 */
namespace BrateVo.DotRike
{
    public enum DowngradingEquipmentResultType
    {
        None = 0,
        Downgraded = 1,
        Guarded = 2,
        LowerLimit = 3,
    }
}
