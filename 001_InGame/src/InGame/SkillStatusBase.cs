/*
 * Base for skills that put a status on a character. The sealed Use, Hit and Apply run the
 * subclass's Status_ hook and then OnPostEvent, which reports a status newly added to the player
 * to the system. Hooks normally call Run, which checks the data, any existing status and a guard
 * roll, plays effects and applies the status. Run records success in a field that OnPostEvent
 * reads, so each hook must finish before the post event.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;


namespace InGame
{
	public abstract class SkillStatusBase : SkillBase
	{
		/// <summary>
		/// Set by Run and read by OnPostEvent; Run clears it on entry, so it holds the result of
		/// the latest run.
		/// </summary>
		private bool _isStatusApplied = false;

		protected abstract StatusType StatusType { get; }
		protected abstract IPlayList AppliedSe { get; }

		/// <summary>
		/// Duration comes from Value1; zero or less makes the data invalid, and Run then does
		/// nothing.
		/// </summary>
		protected int  Turns => Value1;

		/// <summary>
		/// Subclasses can return true to skip both the applying visuals and the applied sound when
		/// the target is off screen.
		/// </summary>
		protected virtual bool IsSkipApplyEffectInOutOfScreen => false;

		protected SkillStatusBase( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}


		protected virtual IEnumerator ApplyingEffect( CharacterBase target ) { yield break; }
		protected virtual IPlayList ApplyingEffectSe => null;

		public sealed override IEnumerator Use( CharacterBase sender, MainSystem sys )
		{
			yield return Status_Use( sender, sys );
			yield return OnPostEvent( sender, sys );
		}

		public sealed override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			yield return Status_Hit( sender, target, sys );
			yield return OnPostEvent( target, sys );
		}

		public sealed override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
		{
			yield return Status_Apply( sender, target, sys );
			yield return OnPostEvent( target, sys );
		}


		protected virtual IEnumerator Status_Use( CharacterBase sender, MainSystem sys )
		{
			yield return LogNotWorking( sys );
		}

		protected virtual IEnumerator Status_Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			yield return LogNotWorking( sys );
		}

		protected virtual IEnumerator Status_Apply( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			yield return LogNotWorking( sys );
		}

		/// <summary>
		/// ステータス付与に失敗し通常の処理に続けるべきではない場合に true を返す.
		/// </summary>
		private bool IsInvalidStatusData()
		{
			if ( Turns <= 0 )
			{
				return true;
			}

			if ( StatusType == StatusType.Nothing )
			{
				return true;
			}

			return false;
		}

		private StatusParams CreateStatusParams( CharacterBase target )
		{
			// Attack takes a single value: index 0 when the target is the player, index 1 for
			// anyone else, read through SafeGet; every other status gets all values.
			if ( StatusType == StatusType.Attack )
			{
				if ( target is Player )
				{
					return new StatusParams( Extensions.SafeGet<int>(Values, 0) );
				}
				return new StatusParams( Extensions.SafeGet<int>(Values, 1) );
			}
			return new StatusParams( Values );
		}

		protected IEnumerator Run( CharacterBase target, MainSystem sys )
		{
			 // Shorthand that shows both the already-in-status log and the resist popup.
			 return Run( target, false, false, sys );
		}

		protected IEnumerator Run( CharacterBase target, bool isSuppressLog, bool isSuppressPopupResist, MainSystem sys )
		{
			_isStatusApplied = false;

			if ( IsInvalidStatusData() )
			{
				yield break;
			}

			var statusParams = CreateStatusParams( target );

			// An existing status that these params cannot overwrite stops here, logging unless
			// suppressed; the applied flag stays false.
			if ( target.IsStatus( StatusType ) && !target.CanOverwriteStatus( StatusType, statusParams ) )
			{
				if( !isSuppressLog )
				{
					yield return LogAlreadyInStatus( StatusType, sys );
				}
				yield break;
			}

			// A won guard roll shows the resist popup unless suppressed and applies nothing.
			if ( target.DrawStatusAilmentGuardProbability( StatusType, sys.Random ) )
			{
				if ( !isSuppressPopupResist )
				{
					yield return EffectPopupResist( target, sys );
				}
			}
			else
			{
				// isSkip also suppresses the applied sound further down, not only the applying
				// effect.
				bool isSkip = IsSkipApplyEffectInOutOfScreen && !Utils.InScreen( target, sys );
				if ( Owner.SkillOwnerType != SkillOwnerType.Trap // わな スキル からの呼び出しは冗長になるので抑止
					&& !isSkip // 表示領域外ならスキップ
					)
				{
					sys.Play( ApplyingEffectSe );
					yield return ApplyingEffect( target );
				}

				// ApplyStatus can still refuse; its result is what OnPostEvent later sees.
				_isStatusApplied = target.ApplyStatus( StatusType, statusParams );

				if ( _isStatusApplied )
				{
					if ( !isSkip )
					{
						sys.Play( AppliedSe );
					}

					// Statuses with an empty display name produce no log line.
					if ( StatusType.GetDisplayName().Length > 0 )
					{
						yield return LogApplyStatus( target, StatusType, sys );
					}

					// Hurry on an enemy: if the player is hurried too, the enemy's act count is
					// set to 1; otherwise one extra act is granted.
					if ( StatusType == StatusType.Hurry && target is Enemy )
					{
						if ( sys.Player.IsStatus( StatusType.Hurry ) )
						{
							target.SetActCount( 1 );
						}
						else
						{
							target.GrantActCount( 1 );
						}
					}
				}
			}
		}

		private IEnumerator OnPostEvent( CharacterBase target, MainSystem sys )
		{
			if ( _isStatusApplied && target is Player )
			{
				yield return sys.PostPlayerStatusAdded( StatusType );
			}
		}
	}
}
