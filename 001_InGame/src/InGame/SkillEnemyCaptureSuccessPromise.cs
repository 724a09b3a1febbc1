/*
 * Grants the EnemyCaptureSuccessPromise status through the shared status-skill base, with a rising
 * visual and sound.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillEnemyCaptureSuccessPromise : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.EnemyCaptureSuccessPromise;

        protected override IPlayList AppliedSe => SoundEffects.EffectGoodness2;

        protected override IEnumerator ApplyingEffect(CharacterBase target)
        {
            return SSEffect.Rise(target);
        }

        protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusRise;

        public SkillEnemyCaptureSuccessPromise(Skill skill,SkillOwner skillOwner) : base(skill,skillOwner)
        {
        }

        /// <summary>
        /// The hit path gives the status to the character struck, not to the sender.
        /// </summary>
        protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            return Run(target, sys);
        }
    }
}
