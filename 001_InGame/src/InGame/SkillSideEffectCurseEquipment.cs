/*
 * Side effect that curses one piece of the player's equipment. NeedsApplySideEffect decides the
 * outcome and stores it in the two fields; PlaySideEffect and ApplySideEffect then only read them,
 * so the decision call must come first for the same target. When a CursePrevention roll guards the
 * curse, the visuals are skipped and only a guard message is shown.
 */
using System.Collections;

using WelneLio.Audio;
using WelneLio.Randoms;
using BrateVo.DotRike;
using ResourceModel = BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class SkillSideEffectCurseEquipment : SkillBase
	{
		/// <summary>
		/// Equipment chosen by NeedsApplySideEffect; stays null when the curse is guarded.
		/// </summary>
		private DungeonItem _targetEquipment;
		private bool        _isCurseGuarded = false;

		public override bool IsSideEffect => true;

		public SkillSideEffectCurseEquipment( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill,
			skillOwner )
		{
		}

		public override IEnumerator PlaySideEffect( CharacterBase target, MainSystem sys )
		{
			if ( _isCurseGuarded )
			{
				yield break;
			}

			Assert.IsNotNull( _targetEquipment );
			sys.Play( ResourceModel.SoundEffects.EffectBadness );
			System.Action action = () =>
			{
				sys.Message( string.Format( TermDefinition.DungeonPage.GotCursedMessageFormat,
					_targetEquipment.DisplayNameWithColor ) );
				sys.Play( ResourceModel.SoundEffects.PlayerEquipmentCursed );
			};
			yield return sys.Parallel( SSEffect.Curse( target ), Utils.DelayThen( 1, action ) );
		}

		public override bool NeedsApplySideEffect( CharacterBase target, RandomBase random )
		{
			// Both fields are reset first so a reused instance never carries over an earlier
			// choice.
			_isCurseGuarded = false;
			_targetEquipment = null;

			var player = target as Player;
			if ( player == null )
			{
				return false;
			}

			if ( player.CanCurseEquipment() )
			{
				var cursePreventionValue = player.GetAbilitySumValue( AbilityType.CursePrevention );
				// A missing CursePrevention sum means no guard roll is made at all.
				if ( cursePreventionValue != null && Utils.IsFire( cursePreventionValue.Value, random ) )
				{
					_isCurseGuarded = true;
				}
				else
				{
					_targetEquipment = player.ChooseCurseTargetEquipmentOrNull( random );
					if ( _targetEquipment == null )
					{
						return false;
					}
				}

				// True when guarded as well, so ApplySideEffect still runs and shows the guard
				// message; false for non-players, when cursing is not possible, or when no
				// equipment can be chosen.
				return true;
			}

			return false;
		}

		public override IEnumerator ApplySideEffect( CharacterBase target, MainSystem sys )
		{
			if ( _isCurseGuarded )
			{
				yield return sys.MessageWithWait( string.Format( TermDefinition.DungeonPage.GuardCurse, target.Name ) );
			}
			else
			{
				_targetEquipment.SetCurse();
			}
		}
	}
}
