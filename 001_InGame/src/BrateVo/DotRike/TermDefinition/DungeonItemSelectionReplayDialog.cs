/*
 * Supplies the UnderFoot label and its UnderFootIsEmpty variant, two separate keys read through
 * Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonItemSelectionReplayDialog
    {
        public static string UnderFoot => Terms.Get("DungeonItemSelectionReplayDialog.UnderFoot");
        public static string UnderFootIsEmpty => Terms.Get("DungeonItemSelectionReplayDialog.UnderFootIsEmpty");
    }
}
