/*
 * Gives the dungeon shop dialog's one Title text through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonShopDialog
    {
        public static string Title => Terms.Get("DungeonShopDialog.Title");
    }
}
