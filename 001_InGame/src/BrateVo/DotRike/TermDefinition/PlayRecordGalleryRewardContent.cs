/*
 * Supplies one achievement count format, returned as the term table stores it.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class PlayRecordGalleryRewardContent
    {
        public static string AchievementCountFormat => Terms.Get("PlayRecordGalleryRewardContent.AchievementCountFormat");
    }
}
