/*
 * Enemy theft of one random stealable item from the target; the thief keeps it, switches to its
 * steal-and-escape strategy and warps away. It is valid only while the player has an item that can
 * be lost.
 */
using System.Collections;
using BrateVo.DotRike;


namespace InGame
{
	public class SkillStealItem : SkillBase
	{
		public SkillStealItem( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
		{
			var stolen = target.TakeAwayRandomStealableItem( sys.Random );
			sys.Msg.Steal( target, stolen );
			sender.SetStolenItem( stolen );
			sender.ChangeStrategy( StrategyType.StealEscape );
			yield return sys.Warp( sender );
		}

		public override bool IsValidApply( Player player, Loc playerNextLoc )
		{
			return player.ExistsLosableItem();
		}
	}
}
