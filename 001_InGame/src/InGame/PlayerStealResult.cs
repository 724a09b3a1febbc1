/*
 * Immutable pairing of a steal outcome type with the item involved.
 */
using BrateVo.DotRike;

namespace InGame
{
    public class PlayerStealResult
    {
        public StealResultType Type { get; }
        public DungeonItem Item { get; }

        public PlayerStealResult(StealResultType type, DungeonItem item)
        {
            Type = type;
            Item = item;
        }
    }
}
