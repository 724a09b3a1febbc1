/*
 * Supplies the message history dialog's Title and NoMessageHistoriesFoundMessage texts, both read
 * through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonMessageHistoryDialog
    {
        public static string NoMessageHistoriesFoundMessage => Terms.Get("DungeonMessageHistoryDialog.NoMessageHistoriesFoundMessage");
        public static string Title => Terms.Get("DungeonMessageHistoryDialog.Title");
    }
}
