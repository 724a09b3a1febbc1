/*
 * Chooses the player's facing after a move, turning toward an enemy that has just become adjacent.
 * Update records the enemy beside the player in each direction the player can step into, and
 * ignores enemies that were recorded on the previous call. Among the rest it prefers the lowest HP
 * and breaks ties by the smallest turn from the current facing. It then keeps this call's record
 * for the next call, and ClearPrev forgets it.
 */
using System;
using System.Collections.Generic;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
	/// <summary>
	/// 移動方向から見た近接敵の位置に反映させるクラス
	/// </summary>
	public class AdjacentEnemyChecker
	{
		/// <summary>
		/// One slot per direction; the arrays are indexed by the Dir value cast to int.
		/// </summary>
		const int N = 8;
		Enemy[] _prev = new Enemy[N];
		Enemy[] _next = new Enemy[N];
		Dir[] _candidates = new Dir[N];

		public void ClearPrev()
		{
			for (var i = 0; i < _prev.Length; ++i)
			{
				_prev[i] = null;
			}
		}

		public Dir Update(Player player, List<Enemy> enemies, Floor floor)
		{
			// 記録
			var loc = player.Loc;
			var dir = player.Dir;

			Enemy dirEnemy = null;

			for (var j = 0; j < enemies.Count; ++j)
			{
				if (enemies[j].IsQuad)
				{
					foreach (var enemy in enemies[j].Locs)
					{
						if (loc.IsNeighbor(enemy))
						{
							var ptrn = loc.Toward(enemy);

							if (ptrn == dir)
							{
								dirEnemy = enemies[j];
							}

							// Only directions the player can step into are recorded, and a later
							// enemy in the same direction overwrites an earlier one.
							if (floor.CanAdvance(loc, ptrn, true))
							{
								_next[(int)ptrn] = enemies[j];
							}
						}
					}
				}
				else if (loc.IsNeighbor(enemies[j].Loc))
				{
					var ptrn = loc.Toward(enemies[j].Loc);

					if (ptrn == dir)
					{
						dirEnemy = enemies[j];
					}

					if (floor.CanAdvance(loc, ptrn, true))
					{
						_next[(int)ptrn] = enemies[j];
					}
				}
			}

			var result = player.Dir;

			// 進行線上にエネミーがいる、もしくはプレーヤーが睡眠、目くらましを喰らっている
			if (dirEnemy != null
				|| player.IsStatus(StatusType.Sleep)
				|| player.IsStatus(StatusType.Blindness)
			)
			{
				result = dir;
			}
			else
			{
				var cnt = 0;         // 候補数
				var memberHp = int.MaxValue; // 候補者内の最小HP

				var visibleGhost = player.IsVisibleGhost;

				for(var i=0;i<_next.Length;++i ) {
					if(_next[i] != null) {
						var checkResult=true;
						for(var j=0;j<_prev.Length;++j) {
							// 以前敵から構成される要素と一致するか
							if(_next[i]==_prev[j]) {
								checkResult=false;
								break;
							}
						}

						if(checkResult) {
							// Ghost系ならプレーヤーがそれを見えるかどうかを見る 見えないと対象外に
							if (!_next[i].IsGhostFamily || visibleGhost)
							{
								
								// A lower HP restarts the candidate list: HPs 10, 5, 5 in slot
								// order end with memberHp 5 and two candidates.
								if (memberHp > _next[i].Hp)
								{
									memberHp = _next[i].Hp;
									cnt = 0;
								}

								if (memberHp == _next[i].Hp)
								{
									_candidates[cnt++] = (Dir)i;
								}
							}
						}
					}
				}

				if(cnt==0) {
					result=dir;
				} else if(cnt==1) {
					result=_candidates[0];
				} else {
					// With several tied candidates, the nearest direction to the current facing
					// wins, anticlockwise first at each step; it searches only the tied
					// candidates.
					for(var i=1;i<=3;++i) {
						var anticlockwise = dir.Anticlockwise(i);
						if (Array.IndexOf(_candidates, anticlockwise, 0, cnt) >= 0)
						{
							result = anticlockwise;
							break;
						}

						var clockwise = dir.Clockwise(i);
						if (Array.IndexOf(_candidates, clockwise, 0, cnt) >= 0)
						{
							result = clockwise;
							break;
						}
					}
				}
			}

			// This call's record becomes _prev, so an enemy that is adjacent on consecutive calls
			// is not chosen again.
			Array.Copy(_next, _prev, _prev.Length);
			Array.Clear(_next, 0, _next.Length);
			return result;
		}
	}
}
