/*
 * Enemy gold theft: takes up to 300 gold from the target, carries it as a stolen gold item, then
 * switches the thief to its steal-and-escape strategy and warps it away.
 */
using System;
using System.Collections;
using System.Linq;
using BrateVo.DotRike;

namespace InGame
{
	public class SkillStealGold : SkillBase
	{
		public SkillStealGold( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
		{
			// Example: holding 120 gold loses 120 and leaves 0; holding 1000 loses 300 and leaves
			// 700.
			var amount = Math.Min( 300, target.Gold.Value );
			target.Gold.Value -= amount;

			// Without a gold item master the gold is still removed, but nothing is carried.
			var itemMaster = sys.Masters.Items.FirstOrDefault( x => x.Type == ItemCategoryType.Gold );
			if ( itemMaster != null )
			{
				var gold = DungeonItemFactory.CreateWithValue( itemMaster, amount, ( BonusAbility ) null, sys.DungeonItemIdentificationFlags );
				sender.SetStolenItem( gold );
			}

			sys.Message( TermDefinition.DungeonPage.SkillStealGold );
			sender.ChangeStrategy( StrategyType.StealEscape );
			yield return sys.Warp( sender );
		}

		public override bool IsValidApply( Player player, Loc playerNextLoc )
		{
			return player.Gold.Value > 0;
		}
	}
}
