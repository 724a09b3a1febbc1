/*
 * Supplies one localized string, read from the loaded term table on each access.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonTipsDialog
    {
        public static string Suppression => Terms.Get("DungeonTipsDialog.Suppression");
    }
}
