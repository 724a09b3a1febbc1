/*
 * On hit, exchanges the current HP of user and target. Hitting oneself only shows a
 * nothing-happened message, and a PullResistance guard on the target shows a resist popup.
 * Otherwise both sides play an exchange effect, the swap is logged, and each side takes the
 * other's HP.
 */
using System;
using System.Collections;

using WelneLio.Audio;
using BrateVo.DotRike;
using UnityEngine;
using ResourceModel = BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class SkillSwapHp : SkillBase
	{
		public SkillSwapHp( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
		{
			Assert.IsTrue( sender != null && target != null );

			if ( sender == target )
			{
				yield return sys.MessageWithWait( TermDefinition.DungeonPage.NothingHappened );
				yield break;
			}

			if ( target.Guard( AbilityType.PullResistance, sys.Random ) )
			{
				yield return EffectPopupResist( target, sys );
				yield break;
			}

			using ( SwapEffect effect1 = new SwapEffect( sender ), effect2 = new SwapEffect( target ) )
			{
				effect1.Play();
				effect2.Play();
				sys.Play( ResourceModel.SoundEffects.EffectExchange );
				// Only the first effect's front animation is awaited; both effects are disposed
				// when the using block ends.
				yield return effect1.WaitAnimation();
			}

			sys.Msg.SwapHp( sender, target );

			// Both values are read before either SwapHp call, so the second call does not see the
			// first call's result.
			var senderHp = sender.Hp;
			var tartgetHp = target.Hp;

			sender.SwapHp( tartgetHp );
			target.SwapHp( senderHp );

			// ダメージのモヤがあたふたキビキビするのを見せる
			yield return new WaitForSeconds( 0.6f );
		}

		/// <summary>
		/// Pair of exchange effect objects on one character, one in front and one behind, created,
		/// played and disposed together.
		/// </summary>
		private class SwapEffect : IDisposable
		{
			private const int AnimationNoRingBack  = 0;
			private const int AnimationNoRingFront = 1;

			private SSEffectObject _front;
			private SSEffectObject _back;

			public SwapEffect( CharacterBase character )
			{
				_front = SSEffect.GetExchange( character.ActualPosition );
				_back = SSEffect.GetExchange( character.ActualPosition );
				SetPosition( character );
			}

			public void Dispose()
			{
				_front.Dispose();
				_back.Dispose();
			}

			public void Play()
			{
				_front.Play( AnimationNoRingFront );
				_back.Play( AnimationNoRingBack );
			}

			private void SetPosition( CharacterBase character )
			{
				// NOTE: 奥行きで荒ぶるのを小手先で何とかする
				_front.SetPositionXY( character.ActualPosition );
				_back.SetPositionXY( character.ActualPosition );
				_front.SetPositionZ( character.Loc.ToPosition().z );
				// The back object takes the depth of the tile at offset (-1, 0), which puts it at
				// a different depth from the front object.
				_back.SetPositionZ( ( character.Loc + new Loc( -1, 0 ) ).ToPosition().z );
			}

			public IEnumerator WaitAnimation( int frameCount = -1 )
			{
				return _front.WaitAnimation( frameCount );
			}
		}
	}
}
