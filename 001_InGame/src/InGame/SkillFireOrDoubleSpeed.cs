/*
 * Hit picks one item id at random from Values, looks up that item's master and builds its skill
 * through SkillFactory, then runs that skill's Hit with the same sender and target. Empty Values
 * or an unknown item id end silently.
 */
using System.Collections;

namespace InGame
{
    public class SkillFireOrDoubleSpeed : SkillBase
    {
        public SkillFireOrDoubleSpeed(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            if (Values.Length == 0) {
                yield break;
            }

            var itemMaster = sys.MasterGetter.FindItemMaster(Values.Choose(sys.Random));
            if (itemMaster == null) {
                yield break;
            }
            var skill = SkillFactory.Create(itemMaster.Skill, Owner);
            yield return skill.Hit(sender, target, sys);
        }
    }
}
