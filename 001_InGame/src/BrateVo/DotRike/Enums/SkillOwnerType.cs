/*
 * Owners of a skill, numbered 0 to 3.
 */
namespace BrateVo.DotRike
{
    public enum SkillOwnerType
    {
        Enemy = 0,
        Item = 1,
        PlayerSelfDestruction = 2,
        Trap = 3,
    }
}
