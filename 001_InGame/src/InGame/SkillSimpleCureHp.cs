/*
 * Self-heal on use by a fixed Value1 HP, shown through a heal effect that is disposed when the
 * coroutine leaves its using block.
 */
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using UnityEngine;
using ResourceModel = BrateVo.DotRike.ResourceModel;


namespace InGame
{
	public class SkillSimpleCureHp : SkillBase
	{
		public SkillSimpleCureHp( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		private IEnumerator Run( CharacterBase target, MainSystem sys )
		{
			using ( var effect = SSEffect.GetHeal( target ) )
			{
				effect.Play();
				sys.Play( ResourceModel.SoundEffects.EffectCure );
				// The message, value popup and HP gain all wait for WaitAnimation(52); the rest of
				// the animation is awaited afterwards.
				yield return effect.WaitAnimation( 52 );

				var recoveryValue = Value1;
				sys.Msg.Cure( target, recoveryValue );

				yield return EffectAnim.PopupCureValue( target, recoveryValue );
				// HP rises only after the popup has finished.
				target.HealHp( recoveryValue );

				yield return effect.WaitAnimation();
			}
		}

		public override IEnumerator Use( CharacterBase sender, MainSystem sys )
		{
			return Run( sender, sys );
		}
	}
}
