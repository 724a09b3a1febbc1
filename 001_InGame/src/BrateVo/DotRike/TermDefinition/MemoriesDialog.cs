/*
 * Supplies the memories dialog title and battle record label from the terms.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class MemoriesDialog
    {
        public static string BattleRecord => Terms.Get("MemoriesDialog.BattleRecord");
        public static string Title => Terms.Get("MemoriesDialog.Title");
    }
}
