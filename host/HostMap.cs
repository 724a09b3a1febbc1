/*
 * Draws the current floor as text: it finds the MainSystem, walks every cell row by row and picks
 * one character per cell. Each later check overrides the earlier ones, so the player outranks an
 * enemy, an enemy an item, an item the stairs, and the stairs explored floor or water. Enemies and
 * items show only on cells visible from the player.
 */
using System.Linq;
using System.Text;
using InGame;
using Loc = BrateVo.DotRike.Vector2<int>;

namespace DotRike.Host
{
    /// <summary>
    /// The dungeon floor as the minimap shows it, one character a cell: '.' explored floor, '~' explored water,
    /// '>' the stairs once shown, '@' the player, and what the player sees: 'e' an enemy, '*' an item.
    /// </summary>
    public static class HostMap
    {
        public static string Describe()
        {
            var sys = UnityEngine.Object.FindObjectOfType<MainSystem>();
            if (sys == null || sys.Floor == null || sys.Player == null)
            {
                return "no dungeon floor\n";
            }
            var map = sys.Floor.Map;
            var player = sys.Player.Loc;
            var rows = new string[map.Rows];
            for (var row = 0; row < map.Rows; row++)
            {
                var line = new StringBuilder();
                for (var col = 0; col < map.Cols; col++)
                {
                    var loc = new Loc(row, col);
                    var visible = sys.IsVisibleFromPlayer(loc, player);
                    var cell = ' ';
                    if (map.IsVisited(loc) && !map.IsWallCell(loc))
                    {
                        cell = map.IsWaterCell(loc) ? '~' : '.';
                    }
                    if (loc == map.StairsLoc && sys.Floor.IsStairsVisible)
                    {
                        cell = '>';
                    }
                    if (visible && sys.FindFieldItem(loc) != null)
                    {
                        cell = '*';
                    }
                    if (visible && sys.GetEnemies().Any(e => e.Loc == loc))
                    {
                        cell = 'e';
                    }
                    // The row's string is rewritten at each column, so it holds the whole row only
                    // after the last column.
                    rows[row] = line.Append(loc == player ? '@' : cell).ToString();
                }
            }
            // Trailing spaces are trimmed, then blank rows are dropped from the top and, by
            // reversing twice, from the bottom. Blank rows between drawn rows stay, so the
            // vertical spacing is kept.
            var shown = rows.Select(x => x.TrimEnd()).SkipWhile(x => x.Length == 0).Reverse().SkipWhile(x => x.Length == 0).Reverse();
            return string.Join("\n", shown) + "\n";
        }
    }
}
