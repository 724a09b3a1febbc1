/*
 * Gives the BrightBomb status, with its own sound effects and the TimeBomb animation for the
 * affected character. When used, the status goes on the sender itself; when it hits, the status
 * goes on the target. Both cases are handled by the base class's Run.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillTimeBomb : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.BrightBomb;
        protected override WelneLio.Audio.IPlayList AppliedSe => SoundEffects.EffectGoodness2;

        protected override IEnumerator ApplyingEffect(CharacterBase target)
        {
            return SSEffect.TimeBomb(target);
        }
        protected override WelneLio.Audio.IPlayList ApplyingEffectSe => SoundEffects.EffectStatusDeepSleep;

        public SkillTimeBomb(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        { }

        protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys)
        {
            return Run(sender, sys);
        }

        protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            return Run(target, sys);
        }
    }
}
