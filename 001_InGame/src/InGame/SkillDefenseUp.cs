/*
 * Raises the user's defense as a status skill, giving SkillStatusBase the DefenseUp status type,
 * the rise effect and its sounds.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillDefenseUp : SkillStatusBase
    {
        protected override StatusType StatusType { get { return StatusType.DefenseUp; } }

        /// <summary>
        /// Counts as effective only when the target does not already have DefenseUp.
        /// </summary>
        public override bool IsEffective(CharacterBase target)
        {
            return !target.IsStatus(this.StatusType);
        }

        protected override IPlayList AppliedSe { get { return SoundEffects.EffectGoodness2; } }

        protected override IEnumerator ApplyingEffect(CharacterBase target)
        {
            return SSEffect.Rise(target);
        }

        protected override IPlayList ApplyingEffectSe { get { return BrateVo.DotRike.ResourceModel.SoundEffects.EffectStatusRise; } }

        public SkillDefenseUp(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys)
        {
            yield return Run(sender, sys);
            // A half-second pause follows the status application before the skill returns.
            yield return new WaitForSeconds(0.5f);
        }
    }
}
