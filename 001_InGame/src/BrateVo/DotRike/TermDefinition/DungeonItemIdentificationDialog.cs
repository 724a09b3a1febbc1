/*
 * Supplies this identification dialog's Title and Description texts, each read through Terms.Get
 * on every access.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonItemIdentificationDialog
    {
        public static string Description => Terms.Get("DungeonItemIdentificationDialog.Description");
        public static string Title => Terms.Get("DungeonItemIdentificationDialog.Title");
    }
}
