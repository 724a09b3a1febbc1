/*
 * Sums a floor bonus, gold, the selling price of every item and the achievement bonus into a
 * score. Floor 1 earns no floor bonus; floor 5 with a bonus of 100 per floor earns 400.
 */
using System;
using System.Linq;
using BrateVo.DotRike;

namespace InGame
{
    public class ScoreCalculator
    {
        public static int Calc(int floorNumber, int gold, Item[] items, int achievementBonus, int floorReachingBonusScore)
        {
            // 素点計算（到達階層ボーナス、所持金、アイテムの売値、実績ボーナスの合計）

            var floorScore = Math.Max(0, floorNumber - 1) * floorReachingBonusScore;
            var itemScore = items.Sum(e => e.ItemMaster.GetSellingPrice(e.Value));

            return floorScore + gold + itemScore + achievementBonus;
        }
    }
}
