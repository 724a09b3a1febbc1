/*
 * Supplies the play record labels for gallery progress, ranch progress, total play time and reward
 * detail, each a separate literal-keyed lookup.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class PlayRecordDialog
    {
        public static string GalleryProgressLabel => Terms.Get("PlayRecordDialog.GalleryProgressLabel");
        public static string RanchProgressLabel => Terms.Get("PlayRecordDialog.RanchProgressLabel");
        public static string RewardDetail => Terms.Get("PlayRecordDialog.RewardDetail");
        public static string TotalPlayTimeLabel => Terms.Get("PlayRecordDialog.TotalPlayTimeLabel");
    }
}
