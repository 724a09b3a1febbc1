/*
 * Run outcomes Win 1, Lose 2 and Save 3; the other names are aliases of these, and 0 is unnamed.
 */
namespace BrateVo.DotRike
{
    public enum DungeonResultType
    {
        Win = 1,
        Lose = 2,
        Save = 3,
        Clear = Win,
        Cleared = Win,
        Death = Lose,
        Failure = Lose,
        GameClear = Win,
        GameOver = Lose,
        Success = Win,
    }
}
