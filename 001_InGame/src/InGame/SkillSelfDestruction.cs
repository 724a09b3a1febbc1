/*
 * Self-destruct blast centred on the user's own tile, passing BlastInternal a user damage
 * converted from Value1 and a Death-type damage for enemies caught in it.
 */
using System.Collections;


namespace InGame
{
	public class SkillSelfDestruction : SkillBlastBase
	{
		private BlastDamage SenderBlastDamage          => new BlastDamage( Utils.ConvertBlastDamageType( Value1 ) );
		private BlastDamage EnemyInvolvedBlastDamage   => new BlastDamage( BlastDamageType.Death );

		public SkillSelfDestruction( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		/// <summary>
		/// sender は 主人公しかいません
		/// </summary>
		public override IEnumerator Use( CharacterBase sender, MainSystem sys )
		{
			// Only the player is expected as user; any other sender fails this assert.
			Assert.IsTrue( sender is Player );
			return BlastInternal( sender, sender.Loc, SenderBlastDamage, new BlastDamage(), EnemyInvolvedBlastDamage, sys );
		}
	}
}
