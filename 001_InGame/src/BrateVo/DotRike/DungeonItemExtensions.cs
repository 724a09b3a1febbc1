/*
 * Decides whether one dungeon item can be merged into another. Both must share a MasterId and
 * their combined Value must stay at or below 99, so 60 + 39 passes and 60 + 40 fails.
 */
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike
{
    public static class DungeonItemExtensions
    {
        /// <summary>
        /// 矢アイテムへ投げられるか
        /// </summary>
        public static bool CanAddArrow(this InGame.DungeonItem item, InGame.DungeonItem arrowItem)
        {
            if (item.MasterId != arrowItem.MasterId)
            {
                return false;
            }                

            // 上限は99個
            if (item.Value + arrowItem.Value > 99)
            {
                return false;
            }

            return true;
        }
    }
}
