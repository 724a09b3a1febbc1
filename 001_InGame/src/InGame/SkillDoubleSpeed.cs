/*
 * Grants the DoubleSpeed status through the shared status-skill base, with a rising visual and
 * sound. The status can come from using the skill on oneself, from hitting a target, or from an
 * enemy applying it.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillDoubleSpeed : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.DoubleSpeed;

        /// <summary>
        /// Counts as effective only while the target lacks DoubleSpeed, so a target that already
        /// has it makes the skill ineffective.
        /// </summary>
        public override bool IsEffective(CharacterBase target)
        {
            return !target.IsStatus(StatusType);
        }

        protected override IPlayList AppliedSe => SoundEffects.EffectGoodness2;

        protected override IEnumerator ApplyingEffect(CharacterBase target)
        {
            return SSEffect.Rise(target);
        }

        protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusRise;

        public SkillDoubleSpeed(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// Use gives the status to the sender; Hit and Apply below give it to the target.
        /// </summary>
        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys)
        {
            yield return Run(sender, sys);
        }

        protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            yield return Run(target, sys);
        }

        protected override IEnumerator Status_Apply(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            yield return Run(target, sys);
        }
    }
}
