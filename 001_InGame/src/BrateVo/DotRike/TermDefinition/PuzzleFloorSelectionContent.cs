/*
 * Supplies the floor number format, returned unfilled as stored.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class PuzzleFloorSelectionContent
    {
        public static string FloorNumberFormat => Terms.Get("PuzzleFloorSelectionContent.FloorNumberFormat");
    }
}
