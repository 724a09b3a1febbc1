/*
 * On hit, picks one enemy master id at random from the skill's candidate values and, if a matching
 * enemy master is found, tries to transform the target into that enemy.
 */
using System.Collections;
using BrateVo.DotRike;


namespace InGame
{
	public class SkillRouletteEnemyTransformation : SkillBase
	{
		public SkillRouletteEnemyTransformation( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			var em = Utils.ChooseWithCandidates( Values, sys.Random );
			// If no candidate is chosen or no master matches the id, the hit ends with no effect.
			if ( em.HasValue )
			{
				EnemyMaster enemyMaster = sys.MasterGetter.FindEnemyMaster( em.Value );
				if ( enemyMaster != null )
				{
					yield return Proc.TryTransformEnemySpecifically( target, enemyMaster.Id, sys );
				}
			}
		}
	}
}
