/*
 * Skill whose Use and Hit coroutines each only yield the base LogNotWorking routine, so neither
 * path changes any character or game state.
 */
using System.Collections;
using UnityEngine;


namespace InGame
{
	public class SkillRevive : SkillBase
	{
		public SkillRevive( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator Use( CharacterBase sender, MainSystem sys )
		{
			yield return LogNotWorking( sys );
		}

		public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			yield return LogNotWorking( sys );
		}
	}
}
