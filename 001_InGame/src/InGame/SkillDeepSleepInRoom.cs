/*
 * Puts each character chosen by SkillApplyInRoom into deep sleep. For each one it builds a new
 * SkillDeepSleep from this skill's values and owner and runs its Use with that character as the
 * user.
 */
namespace InGame
{
    using System.Collections;
    using InGame;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;

    public class SkillDeepSleepInRoom : SkillApplyInRoom
    {
        public SkillDeepSleepInRoom(Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        protected override IEnumerator Apply(CharacterBase target, MainSystem sys)
        {
            var subSkill = new SkillDeepSleep(new Skill(SkillType.DeepSleep, Values), this.Owner);
            yield return subSkill.Use(target, sys);
        }
    }
}
