/*
 * When an enemy applies this additional skill, it curses the target's equipment, but only if the
 * target is a Player; any other target gets no effect.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame {
  public class SkillAdditionalCurseEquipment : SkillBase {
    public override bool IsAdditional => true;

    public SkillAdditionalCurseEquipment(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys) {
      var player = target as Player;

      if (player != null) {
        yield return Proc.CurseEquipment(player, sys);
      }
    }
  }
}
