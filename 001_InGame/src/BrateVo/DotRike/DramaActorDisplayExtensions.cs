using BrateVo.Drama.Views.Unity;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Where a drama actor's portrait is found, relative to the drama folder of the asset bundles:
    /// the actor's folder holds the portrait as the sprite actor view that dramas show it with.
    /// </summary>
    public static class DramaActorDisplayExtensions
    {
        public static string GetPortraitPath(string actor, GameSettingMasterDrama drama)
        {
            return $"Actor/{actor}/{nameof(SpriteElementStateGroup)}";
        }
    }
}
