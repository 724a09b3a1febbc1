/*
 * Additional skill that downgrades the shield equipped by a Player target; other targets are
 * ignored.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame {
  public class SkillAdditionalDowngradeShieldAttack : SkillDowngradeEquippedItemBase {
    public override bool IsAdditional => true;

    public SkillAdditionalDowngradeShieldAttack(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys) {
      var player = target as Player;
      if (player == null) {
        yield break;
      }

      var result = DowngradeEquippedShield(player, sys);
      // Only a Downgraded result is logged; every other outcome passes silently.
      if (result.Type == DowngradingEquipmentResultType.Downgraded) {
        yield return result.LogResult(sys);
      }
    }
  }
}
