namespace BrateVo.DotRike
{
    public enum GameState
    {
    }
}
