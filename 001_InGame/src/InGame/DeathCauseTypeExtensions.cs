/*
 * Decides whether a death with the given cause lets the enemy be captured.
 */
using BrateVo.DotRike;

namespace InGame
{
    public static class DeathCauseTypeExtensions
    {
        public static bool IsCapturable(this DeathCauseType deathCauseType, Enemy target)
        {
            // System deaths are never capturable, even for enemies under Capture or Stone;
            // otherwise those statuses make any cause capturable.
            if (deathCauseType == DeathCauseType.System)
            {
                return false;
            }
            
            if (target.IsStatusAny(StatusType.Capture, StatusType.Stone))
            {
                return true;
            }

            if (deathCauseType == DeathCauseType.ItemDirectAtTarget || deathCauseType == DeathCauseType.Poison)
            {
                return true;
            }
            
            return false;
        }
    }
}
