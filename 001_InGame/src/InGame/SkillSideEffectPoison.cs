/*
 * Poison side effect: NeedsApplySideEffect rolls the target's guard chance and records it, then
 * PlaySideEffect shows the poison visuals unless guarded, and ApplySideEffect either shows the
 * guard message or applies PoisonMagic with the skill's values.
 */
using System.Collections;

using WelneLio.Audio;
using WelneLio.Randoms;
using BrateVo.DotRike;
using ResourceModel = BrateVo.DotRike.ResourceModel;


namespace InGame
{
	public class SkillSideEffectPoison : SkillBase
	{
		/// <summary>
		/// Set when the guard roll wins; cleared at the start of each NeedsApplySideEffect call,
		/// so a reused instance judges every poison afresh.
		/// </summary>
		private bool _isPoisonGuarded = false;

		public override bool IsSideEffect => true;

		public SkillSideEffectPoison( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator PlaySideEffect( CharacterBase target, MainSystem sys )
		{
			if ( _isPoisonGuarded )
			{
				yield break;
			}

			sys.Play( ResourceModel.SoundEffects.EffectStatusPoison );
			yield return SSEffect.PersistentPoison( target );
		}

		public override bool NeedsApplySideEffect( CharacterBase target, RandomBase random )
		{
			_isPoisonGuarded = false;

			// A target already under PoisonMagic gets no side effect and no roll.
			if ( target.IsStatus( StatusType.PoisonMagic ) )
			{
				return false;
			}

			// Both branches return true, so a guarded target still reaches ApplySideEffect and
			// sees the guard message instead of being poisoned.
			if ( target.DrawStatusAilmentGuardProbability( StatusType.PoisonMagic, random ) )
			{
				_isPoisonGuarded = true;
				return true;
			}

			return true;
		}

		public override IEnumerator ApplySideEffect( CharacterBase target, MainSystem sys )
		{
			if ( _isPoisonGuarded )
			{
				yield return sys.MessageWithWait( string.Format( TermDefinition.DungeonPage.GuardPoison, target.Name ) );
			}
			else
			{
				sys.Play( ResourceModel.SoundEffects.PlayerMagicalAttack );
				target.ApplyStatus( StatusType.PoisonMagic, new StatusParams( Values ) );
				yield return LogApplyStatus( target, StatusType.PoisonMagic, sys );
			}
		}
	}
}
