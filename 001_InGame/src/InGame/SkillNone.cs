/*
 * A skill type with no overrides; all of its behaviour comes from SkillBase.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;

    public class SkillNone : SkillBase
    {
        public SkillNone( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }
    }
}
