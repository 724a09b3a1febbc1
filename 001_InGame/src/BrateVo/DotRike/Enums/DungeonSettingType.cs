namespace BrateVo.DotRike
{
    /// <summary>
    /// Kinds of dungeon setting, numbered 0 to 4.
    /// </summary>
    public enum DungeonSettingType
    {
        Dash = 0,
        DefaultDashType = 1,
        GamePad = 2,
        LeftHand = 3,
        Sound = 4,
    }
}
