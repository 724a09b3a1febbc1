/*
 * Supplies the reward list title and the ItemName and DrawingRate labels, each by literal key.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class RewardListDialog
    {
        public static string DrawingRate => Terms.Get("RewardListDialog.DrawingRate");
        public static string ItemName => Terms.Get("RewardListDialog.ItemName");
        public static string Title => Terms.Get("RewardListDialog.Title");
    }
}
