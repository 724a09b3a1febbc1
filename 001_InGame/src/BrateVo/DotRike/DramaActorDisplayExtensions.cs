namespace BrateVo.DotRike
{
    /// <summary>
    /// Where a drama actor's portrait is found, relative to the drama folder of the asset bundles.
    /// </summary>
    public static class DramaActorDisplayExtensions
    {
        public static string GetPortraitPath(string actor, GameSettingMasterDrama drama)
        {
            return $"Actor/{actor}";
        }
    }
}
