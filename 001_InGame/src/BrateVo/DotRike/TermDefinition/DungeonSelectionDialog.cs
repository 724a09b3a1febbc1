/*
 * Gives the dungeon selection dialog's one Title text through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonSelectionDialog
    {
        public static string Title => Terms.Get("DungeonSelectionDialog.Title");
    }
}
