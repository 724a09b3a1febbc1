/*
 * On hit, splits a non-boss, non-quad enemy by dividing it, with the same Id, onto a free
 * neighbouring tile.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
	public class SkillEnemyDivision : SkillBase
	{
		public SkillEnemyDivision(Skill skill, SkillOwner skillOwner)
			: base(skill, skillOwner)
		{
		}

		public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
		{
			// Checks run in order: the AvoidDivision guard, the remaining placeable-enemy count,
			// the enemy type, then the tile search. Only a failed guard shows feedback, in the
			// form of a resist popup.
			if(target.Guard(AbilityType.AvoidDivision, sys.Random))
			{
				yield return EffectPopupResist(target, sys);
				yield break;
			}

			if(sys.GetPlaceableEnemyRemainCount() <= 0)
			{
				yield break;
			}

			var enemy = target as Enemy;
			if(enemy == null)
			{
				yield break;
			}

			if(enemy.IsBoss || enemy.IsQuad)
			{
				yield break;
			}

			var baseLoc = target.Loc;

			// Neighbours are shuffled so the new tile is random; the first placeable one is used,
			// and if none is free nothing happens.
			foreach(var loc in baseLoc.Neighbors().InplaceShuffle(sys.Random))
			{
				if(sys.CanPlaceCharacter(loc))
				{
					yield return sys.DivideEnemy(enemy, enemy.Id, loc);
					break;
				}
			}
		}
	}
}
