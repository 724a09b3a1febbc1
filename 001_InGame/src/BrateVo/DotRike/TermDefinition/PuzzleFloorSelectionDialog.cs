/*
 * Supplies the puzzle floor selection title, the Locked label and a start confirmation format that
 * comes back unfilled.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class PuzzleFloorSelectionDialog
    {
        public static string Locked => Terms.Get("PuzzleFloorSelectionDialog.Locked");
        public static string StartConfirmationFormat => Terms.Get("PuzzleFloorSelectionDialog.StartConfirmationFormat");
        public static string Title => Terms.Get("PuzzleFloorSelectionDialog.Title");
    }
}
