namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// Where a page asks the navigation to go next. Forward is the plain way on (title to home).
    /// </summary>
    public enum NavigationType
    {
        Forward,
        Refresh,
        Dungeon,
        Tutorial,
        Opening,
        Title,
        Home,
    }
}
