/*
 * Defines the deep-sleep status skill by giving SkillStatusBase its status type, sounds and
 * deep-sleep effect. Using it applies the status to the user, while Hit and Apply target the other
 * character. All three paths go through the base class's Run.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;

    public class SkillDeepSleep : SkillStatusBase
    {
        protected override StatusType StatusType { get { return StatusType.DeepSleep; } }

        protected override IPlayList AppliedSe { get { return SoundEffects.EffectSleep; } }

        protected override IEnumerator ApplyingEffect(CharacterBase target)
        {
            return SSEffect.DeepSleep(target);
        }

        protected override IPlayList ApplyingEffectSe { get { return SoundEffects.EffectStatusDeepSleep; } }

        public SkillDeepSleep(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys)
        {
            return this.Run(sender, sys);
        }

        protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            return this.Run(target, sys);
        }

        protected override IEnumerator Status_Apply(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            return this.Run(target, sys);
        }
    }
}
