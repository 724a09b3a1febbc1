/*
 * Cures a character through the heal visual and Proc.Elixir, on the user for Use or on the struck
 * character for Hit, unless there is nothing to fix.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class SkillElixir : SkillBase
	{
		public SkillElixir(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
		{
		}

		public override bool IsEffective(CharacterBase target)
		{
			return !IsNoEffective(target);
		}

		/// <summary>
		/// There is something to fix when the target is a player below MaxPower or has any negative
		/// status. Example: an enemy at full Power with no negative status counts as ineffective.
		/// </summary>
		private bool IsNoEffective(CharacterBase target)
		{
			if(target is Player && target.Power < target.MaxPower)
			{
				return false;
			}

			var negativeStatus = Status.GetNegativeStatusTypes();

			foreach(var status in negativeStatus)
			{
				if(target.IsStatus(status))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// An ineffective target gets only the not-working message: no cure sound and no heal.
		/// </summary>
		private IEnumerator Run(CharacterBase target, MainSystem sys)
		{
			if(IsNoEffective(target))
			{
				yield return LogNotWorking(sys);
				yield break;
			}

			sys.Play(SoundEffects.EffectCure);

			yield return SSEffect.Heal(target);
			yield return Proc.Elixir(target, sys);
		}

		public override IEnumerator Use(CharacterBase sender, MainSystem sys)
		{
			return Run(sender, sys);
		}

		public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
		{
			return Run(target, sys);
		}
	}
}
