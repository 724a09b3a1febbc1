/*
 * Supplies the swap dialog's Title and Description, each read through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonItemSwapDialog
    {
        public static string Description => Terms.Get("DungeonItemSwapDialog.Description");
        public static string Title => Terms.Get("DungeonItemSwapDialog.Title");
    }
}
