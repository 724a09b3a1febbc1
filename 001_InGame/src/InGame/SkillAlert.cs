/*
 * Used alone, it strips every sleep-family status from each enemy that sys.GetEnemies returns,
 * then ends at once with no animation or wait.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame {
  public class SkillAlert : SkillBase {
    public SkillAlert(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    public override IEnumerator Use(CharacterBase sender, MainSystem sys) {
      foreach (var enemy in sys.GetEnemies()) {
        enemy.RemoveStatusSleepFamily();
      }

      yield break;
    }
  }
}
