/*
 * Summons enemies onto free tiles around the user. Summon shuffles the neighbouring tiles, picks a
 * count capped by how many more enemies may still be placed, keeps that many placeable tiles, asks
 * the system for that many enemy ids using Value1, and builds one placement coroutine per tile.
 * Use then runs them all in parallel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System;

using WelneLio.Audio;
using BrateVo.DotRike;

using Random = System.Random;
using ResourceModel = BrateVo.DotRike.ResourceModel;


namespace InGame
{
	/// <summary>
	/// 自身を中心に敵を周囲に召喚する
	/// </summary>
	public class SkillSummonEnemyAround : SkillBase
	{
		public SkillSummonEnemyAround( BrateVo.DotRike.Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
		{
		}

		private IEnumerator PopupEnemy( int enemyId, Loc senderLoc, Loc loc, MainSystem sys )
		{
			var dir = loc.Toward( senderLoc );
			// Each summoned enemy is placed facing the user.
			sys.PlaceEnemy( enemyId, loc, dir, false );
			yield return SSEffect.Smoke( loc );
		}

		private int GetSummonEnemyCount( MainSystem sys )
		{
			// 召喚できる敵の制限数を越えて最大数を召喚しない
			var limit = sys.GetPlaceableEnemyRemainCount();

			int count;
			// Weights 30/55/10/5 choose an index from 0 to 3, giving 1 to 4 enemies; for example,
			// index 1 gives min(2, limit). If no index is chosen, the whole remaining limit is
			// used.
			if ( Utils.ChooseWithPercent( new[] { 30, 55, 10, 5 }, sys.Random, out count ) )
			{
				return Math.Min( count + 1, limit );
			}

			return limit;
		}

		private IEnumerator[] Summon( Loc src, MainSystem sys )
		{
			var neighbors = src.Neighbors().InplaceShuffle( sys.Random );
			var summonCount = GetSummonEnemyCount( sys );
			var locations = neighbors.Where( e => sys.CanPlaceCharacter( e, true ) ).Take( summonCount ).ToArray();
			var enemyIds = sys.PickUpSummonEnemyIds( locations.Length, Value1 );

			var coroutines = new List<IEnumerator>();
			// Bounded by both arrays, so fewer returned ids means fewer summons.
			for ( var i = 0; i < Math.Min( locations.Length, enemyIds.Length ); i++ )
			{
				var index = i;
				coroutines.Add( PopupEnemy( enemyIds[ index ], src, locations[ index ], sys ) );
			}

			return coroutines.ToArray();
		}

		public override IEnumerator Use( CharacterBase sender, MainSystem sys )
		{
			sys.Play( ResourceModel.SoundEffects.EffectSummon );
			var effects = Summon( sender.Loc, sys );
			if ( effects.Length == 0 )
			{
				yield break;
			}

			yield return sys.Parallel( effects );
		}
	}
}
