/*
 * Applies stealth to the user by wrapping this skill's values in a new SkillStealth with the same
 * owner and running its Use.
 */
namespace InGame
{
    using BrateVo.DotRike;
    using System.Collections;

    public class SkillCrystalStealth : SkillBase
    {
        public SkillCrystalStealth(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var subSkill = new SkillStealth(new Skill(SkillType.Stealth, Values), this.Owner);
            yield return subSkill.Use(sender, sys);
        }
    }
}
