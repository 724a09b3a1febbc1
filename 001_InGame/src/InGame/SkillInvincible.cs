/*
 * Applies the Invincible status to the sender on Use through SkillStatusBase.Run, with its own
 * effect and sounds. IsEffective returns false for a target that already has the status, so repeat
 * use on an invincible character counts as ineffective.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using WelneLio.Audio;

namespace InGame
{
    public class SkillInvincible : SkillStatusBase
    {
        protected override StatusType StatusType { get { return StatusType.Invincible; } }
        public override bool IsEffective(CharacterBase target) { return !target.IsStatus(StatusType); }
        protected override IPlayList AppliedSe { get { return SoundEffects.EffectGoodness2; } }
        protected override IEnumerator ApplyingEffect(CharacterBase target) { return SSEffect.Invincible(target); }
        protected override IPlayList ApplyingEffectSe { get { return SoundEffects.EffectStatusInvincible; } }

        public SkillInvincible(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys) { yield return Run(sender, sys); }
    }
}
