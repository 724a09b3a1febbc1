/*
 * A static class, not an enum, giving the one Clear text through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonAchievementType
    {
        public static string Clear => Terms.Get("DungeonAchievementType.Clear");
    }
}
