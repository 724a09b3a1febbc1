/*
 * Conditions for using a skill. None is 0, the default.
 */
namespace BrateVo.DotRike
{
    public enum SkillConditionType
    {
        None = 0,
        Always = 1,
        DirectLine = 2,
        DirectLinePlayerPoison = 3,
        DirectLinePlayerSmackDowned = 4,
        InRoomOrOneBlockAway = 5,
        InRoomWithRange = 6,
        OneBlockAway = 7,
        OneBlockAwayOrInRoomWithRange = 8,
        SkillBreadPursuerPoison = 9,
        SkillBreadPursuerSmackDowned = 10,
        StraightLineInRange = 11,
        /// <summary>
        /// The highest value, 12; there are thirteen members in all, numbered without gaps.
        /// </summary>
        StraightLineInRoom = 12,
    }
}
