/*
 * A player attack followed by a warp. The player attacks directly when an enemy is in front and
 * reachable, or otherwise swings, and warps in either case.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
	/// <summary>
	/// 攻撃して、ワープ。
	/// </summary>
	public class SkillCrystalAttackAndWarp : SkillBase
	{
		public SkillCrystalAttackAndWarp(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

		public override IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			Assert.IsTrue(sender is Player);
			var player = (Player)sender;
			var target = sys.FindEnemy(sender.Front());

			if (target != null && player.IsReachAttack(player.Dir, sys.Floor))
			{
				yield return ProcPlayerDirectAttack.Run(player, target, sys);
			}
			else
			{
				yield return ProcPlayerSwing.Run(player, sys);
			}

			// The warp runs after the attack or swing has finished, whether or not anything was
			// hit.
			yield return sys.Warp(sender);
		}
	}
}
