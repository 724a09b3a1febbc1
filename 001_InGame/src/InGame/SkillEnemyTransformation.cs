/*
 * On hit, tries to transform the target enemy through Proc.TryTransformEnemy, with the
 * transformation type chosen from Value1.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
	public class SkillEnemyTransformation : SkillBase
	{
		public SkillEnemyTransformation(Skill skill,SkillOwner skillOwner)
			: base(skill, skillOwner)
		{
		}

		public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
		{
			// A Value1 of 0 selects Random; any other value, negative ones included, selects
			// Internal.
			var enemyTransformationType = Value1 == 0 ? EnemyTransformationType.Random : EnemyTransformationType.Internal;

			yield return Proc.TryTransformEnemy(target, enemyTransformationType, sys);
		}
	}
}
