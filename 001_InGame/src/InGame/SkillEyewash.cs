/*
 * Grants the Eyewash status to the user through the shared status-skill base, overriding only the
 * sound played when the status is applied.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class SkillEyewash : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.Eyewash;

        /// <summary>
        /// Counts as effective only while the target lacks Eyewash, so a target that already has it
        /// makes the skill ineffective.
        /// </summary>
        public override bool IsEffective(CharacterBase target)
        {
            return !target.IsStatus(StatusType);
        }

        protected override IPlayList AppliedSe => SoundEffects.EffectEyeWash;

        public SkillEyewash(Skill skill,SkillOwner skillOwner) : base(skill,skillOwner)
        {
        }

        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys)
        {
            yield return Run(sender, sys);
        }
    }
}
