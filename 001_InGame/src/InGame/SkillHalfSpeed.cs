/*
 * Applies the HalfSpeed status through SkillStatusBase.Run, using the lowering effect and its
 * sounds. Use aims the status at the sender itself, while Hit and Apply aim it at the target. This
 * difference decides who is slowed depending on how the skill is triggered.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using WelneLio.Audio;

namespace InGame
{
    public class SkillHalfSpeed : SkillStatusBase
    {
        protected override StatusType StatusType { get { return StatusType.HalfSpeed; } }
        protected override IPlayList AppliedSe { get { return SoundEffects.EffectBadness; } }
        protected override IEnumerator ApplyingEffect(CharacterBase target) { return SSEffect.Lower(target); }
        protected override IPlayList ApplyingEffectSe { get { return SoundEffects.EffectStatusLower; } }

        public SkillHalfSpeed(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys) { yield return Run(sender, sys); }
        protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys) { yield return Run(target, sys); }
        protected override IEnumerator Status_Apply(CharacterBase sender, CharacterBase target, MainSystem sys) { yield return Run(target, sys); }
    }
}
