namespace BrateVo.DotRike
{
    public enum GameState
    {
        /// <summary>The player steps on the last floor's stairs, which clears the dungeon.</summary>
        DungeonCleared,
    }
}
