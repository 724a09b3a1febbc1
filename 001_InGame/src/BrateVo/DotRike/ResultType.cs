namespace BrateVo.DotRike
{
    /// <summary>
    /// How an expedition's reward is presented in the expedition result dialog: Rare comes with a
    /// drama, Special also plays the special effect.
    /// </summary>
    public enum ResultType
    {
        Normal,
        Rare,
        Special,
    }
}
