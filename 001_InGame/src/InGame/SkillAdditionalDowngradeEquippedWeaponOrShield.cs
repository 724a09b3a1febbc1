/*
 * Additional skill that downgrades a Player target's equipped weapon or shield; non-player targets
 * end the coroutine at once.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame {
  public class SkillAdditionalDowngradeEquippedWeaponOrShield : SkillDowngradeEquippedItemBase {
    public override bool IsAdditional => true;

    public SkillAdditionalDowngradeEquippedWeaponOrShield(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys) {
      var player = target as Player;
      if (player == null) {
        yield break;
      }

      var result = DowngradeEquippedWeaponOrShield(player, sys);
      // The result is logged whatever its type, unlike the shield-only variant, which logs only a
      // Downgraded result.
      yield return result.LogResult(sys);
    }
  }
}
