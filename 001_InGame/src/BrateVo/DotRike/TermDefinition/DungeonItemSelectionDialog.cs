/*
 * Three dialog strings are exposed as properties, each fetched from Terms.Get by a class-prefixed
 * key on every access, not cached.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonItemSelectionDialog
    {
        public static string SortItems => Terms.Get("DungeonItemSelectionDialog.SortItems");
        public static string Title => Terms.Get("DungeonItemSelectionDialog.Title");
        public static string UnderFoot => Terms.Get("DungeonItemSelectionDialog.UnderFoot");
    }
}
