/*
 * On use, deals the user fixed damage rolled between Value1 and Value2, naming the user as the
 * damage source as well.
 */
using System.Collections;


namespace InGame
{
	public class SkillSimpleDamage : SkillBase
	{
		public SkillSimpleDamage( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator Use( CharacterBase sender, MainSystem sys )
		{
			var damage = RandomRangeDamage( Value1, Value2, sys.Random );
			yield return DamageFixed( sender, damage, sender, sys );
		}
	}
}
