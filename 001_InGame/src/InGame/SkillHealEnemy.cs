/*
 * Apply heals a target. After the skill animation reaches frame 3, it rolls an amount between
 * Value2 and Value3 and passes it to a SkillCure built on the spot. The cure and the return to the
 * walk animation run in parallel.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillHealEnemy : SkillBase
    {
        public SkillHealEnemy(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
        {
            // An ImageId of 72 swaps the heal sound for EnemyBodyAttack.
            sys.Play(sender.ImageId == 72 ? SoundEffects.EnemyBodyAttack : SoundEffects.EnemyHealSkill);
            sender.PlaySkill(sender.Dir);
            yield return sender.WaitAnimation(3);//スキルを出すフレームまで待つ

            var v = Utils.RandomRange(Value2, Value3, sys.Random);
            var healSkill = new SkillCure(new Skill(SkillType.Cure, new[] { v }), Owner);
            yield return sys.Parallel(healSkill.Use(target, sys), sender.RestoreWalkAnimation());
        }
    }
}
