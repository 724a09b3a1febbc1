/*
 * Supplies the target item selection dialog's Title and four action texts, each fetched by its
 * fixed key through Terms.Get on every read. Which one shows is the caller's choice.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonTargetItemSelectionDialog
    {
        public static string IncreaseUsageCountForWand => Terms.Get("DungeonTargetItemSelectionDialog.IncreaseUsageCountForWand");
        public static string RedrawBonusAbility => Terms.Get("DungeonTargetItemSelectionDialog.RedrawBonusAbility");
        public static string RemoveCurse => Terms.Get("DungeonTargetItemSelectionDialog.RemoveCurse");
        public static string RepairEquipment => Terms.Get("DungeonTargetItemSelectionDialog.RepairEquipment");
        public static string Title => Terms.Get("DungeonTargetItemSelectionDialog.Title");
    }
}
