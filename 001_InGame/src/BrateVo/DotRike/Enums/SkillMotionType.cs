/*
 * Skill motion kinds: Directional 0, Pretense 1.
 */
namespace BrateVo.DotRike
{
    public enum SkillMotionType
    {
        Directional = 0,
        Pretense = 1,
    }
}
