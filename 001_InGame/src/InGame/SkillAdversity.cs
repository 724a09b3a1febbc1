/*
 * Status skill that gives the Adversity status with its own effect and sounds. The status goes on
 * the sender when the skill is used alone, and on the target when it hits or is applied by an
 * enemy. All three entry points share the base Run, so they differ only in which character
 * receives the status.
 */
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System.Collections;

namespace InGame {
  public class SkillAdversity : SkillStatusBase {
    protected override StatusType StatusType => StatusType.Adversity;
    protected override IPlayList AppliedSe => SoundEffects.EffectGoodness2;
    protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusRise;

    protected override IEnumerator ApplyingEffect(CharacterBase target) => SSEffect.Adversity(target);

    public SkillAdversity(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) {
    }

    protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys) => Run(sender, sys);

    protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys) => Run(target, sys);

    protected override IEnumerator Status_Apply(CharacterBase sender, CharacterBase target, MainSystem sys) => Run(target, sys);
  }
}
