/*
 * Deals room-wide lightning damage by building a SkillDamageInRoom from this skill's Value1 and
 * Value2, with 1 as the third value, and running its Use under the same owner.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using System.Collections;

    public class SkillCrystalSpark : SkillBase
    {
        public SkillCrystalSpark(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var subSkill = new SkillDamageInRoom(new Skill(SkillType.DamageInRoom, Value1, Value2, 1), this.Owner);
            yield return subSkill.Use(sender, sys);
        }
    }
}
