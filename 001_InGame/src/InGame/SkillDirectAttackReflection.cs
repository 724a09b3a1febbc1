/*
 * Grants the DirectAttackReflection status through the shared status-skill base. The overrides
 * here supply the sound played when the status takes hold, plus the invincibility visual and its
 * own sound.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillDirectAttackReflection : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.DirectAttackReflection;

        protected override IPlayList AppliedSe => SoundEffects.EffectGoodness2;

        protected override IEnumerator ApplyingEffect(CharacterBase target)
        {
            return SSEffect.Invincible(target);
        }

        protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusInvincible;

        public SkillDirectAttackReflection(Skill skill,SkillOwner skillOwner) : base(skill,skillOwner)
        {
        }

        /// <summary>
        /// Use gives the status to the sender itself.
        /// </summary>
        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys)
        {
            return Run(sender, sys);
        }
    }
}
