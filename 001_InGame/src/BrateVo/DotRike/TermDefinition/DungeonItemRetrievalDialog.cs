/*
 * Gives the retrieval dialog's one SoldOut text through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonItemRetrievalDialog
    {
        public static string SoldOut => Terms.Get("DungeonItemRetrievalDialog.SoldOut");
    }
}
