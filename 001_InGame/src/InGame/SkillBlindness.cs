/*
 * Status skill that blinds. Used alone it blinds the sender; on a hit it reuses Status_Use with
 * the target in the sender's place, so the target is blinded.
 */
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System.Collections;

namespace InGame {
  // 盲目
  public class SkillBlindness : SkillStatusBase {
    protected override StatusType StatusType => StatusType.Blindness;
    protected override IPlayList AppliedSe => SoundEffects.EffectBadness2;
    protected override IEnumerator ApplyingEffect(CharacterBase target) => SSEffect.Blindness(target);
    protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusBlindness;

    public SkillBlindness(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) {
    }

    protected override IEnumerator Status_Use(CharacterBase sender, MainSystem sys) {
      yield return Run(sender, sys);
    }

    protected override IEnumerator Status_Hit(CharacterBase sender, CharacterBase target, MainSystem sys) {
      return Status_Use(target, sys);
    }
  }
}
