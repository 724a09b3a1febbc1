/*
 * Integer constants for two dungeon visual states: Close is 0 and Dungeon is 1.
 */
using UnityEngine;

namespace BrateVo.DotRike.Pages.Dungeon
{
	class DungeonVisualState
	{
		public const int Close = 0;
		public const int Dungeon = 1;
	}
}
