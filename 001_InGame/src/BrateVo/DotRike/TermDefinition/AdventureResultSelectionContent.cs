/*
 * Gives the one ScoreLabel text of this content through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class AdventureResultSelectionContent
    {
        public static string ScoreLabel => Terms.Get("AdventureResultSelectionContent.ScoreLabel");
    }
}
