/*
 * Supplies the ranking selection title, the Achievement and Leaderbord labels, and the Empty text,
 * each through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class RankingSelectionDialog
    {
        public static string Achievement => Terms.Get("RankingSelectionDialog.Achievement");
        public static string Empty => Terms.Get("RankingSelectionDialog.Empty");
        public static string Leaderbord => Terms.Get("RankingSelectionDialog.Leaderbord");
        public static string Title => Terms.Get("RankingSelectionDialog.Title");
    }
}
