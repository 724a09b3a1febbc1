/*
 * When an enemy applies this skill, it builds a temporary DowngradeEquippedShield skill carrying
 * this skill's Value1 and the same owner. It then yields that skill's Apply, so the
 * shield-downgrade flow and messages are reused.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
	public class SkillDowngradeShieldAttack : SkillBase
	{
		public SkillDowngradeShieldAttack(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
		{
		}

		public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
		{
			var tmpSkill = new Skill(SkillType.DowngradeEquippedShield, new[] { Value1 });
			var skillExecuter = new SkillDowngradeEquippedShield(tmpSkill, Owner);

			yield return skillExecuter.Apply(sender, target, sys);
		}
	}
}
