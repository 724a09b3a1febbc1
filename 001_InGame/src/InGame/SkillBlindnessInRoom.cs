/*
 * For each enemy chosen by SkillApplyInRoom, it builds a fresh SkillBlindness with the
 * RoomBlindness id, the same values and owner, and uses it on that enemy so the blindness lands on
 * it.
 */
using BrateVo.DotRike;
using System.Collections;

namespace InGame {
  public class SkillBlindnessInRoom : SkillApplyInRoom {
    public SkillBlindnessInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

    protected override IEnumerator Apply(CharacterBase target, MainSystem sys) {
      var skill = new SkillBlindness(new Skill(SkillType.RoomBlindness, Values), Owner);
      yield return skill.Use(target, sys);
    }
  }
}
