/*
 * Declares a skill that adds nothing to SkillBase; all of its behaviour is inherited.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using UnityEngine;

    public class SkillMimic : SkillBase
    {
        public SkillMimic( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }
    }
}
