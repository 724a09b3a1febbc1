/*
 * How a skill is carried out: plainly, or with a target chosen.
 */
namespace InGame
{
    public enum SkillExecuteType
    {
        Normal = 0,
        TargetSelection = 1,
    }
}
