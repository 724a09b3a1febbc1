/*
 * Status skill that gives the Awakening status to its own sender when used alone. It uses the rise
 * effect and sounds and sets the base class's out-of-screen skip flag to true. Only Status_Use is
 * overridden here.
 */
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System.Collections;

namespace InGame {
  public class SkillAwakening : SkillStatusBase {
    protected override StatusType StatusType => StatusType.Awakening;
    protected override IPlayList AppliedSe => SoundEffects.EffectGoodness2;
    protected override IEnumerator ApplyingEffect(CharacterBase target) => SSEffect.Rise(target);
    protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusRise;

    protected override bool IsSkipApplyEffectInOutOfScreen => true;

    public SkillAwakening(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) {
    }

    protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys) => Run(sender, sys);
  }
}
