 /*
  * Abstract base that exposes Value1 as SatietyValue for its subclasses.
  */
 using BrateVo.DotRike;

namespace InGame
{
    public abstract class SkillFood : SkillBase
    {
        public int SatietyValue { get { return Value1; } }

        public SkillFood(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }
    }
}
