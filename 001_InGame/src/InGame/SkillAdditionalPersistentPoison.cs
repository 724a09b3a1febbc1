/*
 * Additional form of persistent poison: it swaps the applied sound for the player magical-attack
 * sound, and on Apply runs the base Run on the target with both flags true.
 */
using WelneLio.Audio;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame {
  public class SkillAdditionalPersistentPoison : SkillPersistentPoison {
    public override bool IsAdditional => true;

    protected override IPlayList AppliedSe => SoundEffects.PlayerMagicalAttack;

    public SkillAdditionalPersistentPoison(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    protected override System.Collections.IEnumerator Status_Apply(CharacterBase sender, CharacterBase target, MainSystem sys) {
      yield return Run(target, true, true, sys);
    }
  }
}
