/*
 * Supplies the dungeon detail dialog's labels and texts by fixed key through Terms.Get, reading
 * them anew on every access.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonDetailDialog
    {
        public static string AcquisitionCondition => Terms.Get("DungeonDetailDialog.AcquisitionCondition");
        public static string BringingItemLabel => Terms.Get("DungeonDetailDialog.BringingItemLabel");
        /// <summary>
        /// CanBringItem and CanNotBringItem are two separate keys. The caller picks one, since
        /// nothing here looks at the dungeon.
        /// </summary>
        public static string CanBringItem => Terms.Get("DungeonDetailDialog.CanBringItem");
        public static string CanNotBringItem => Terms.Get("DungeonDetailDialog.CanNotBringItem");
        public static string ClearCountLabel => Terms.Get("DungeonDetailDialog.ClearCountLabel");
        public static string FloorCountLabel => Terms.Get("DungeonDetailDialog.FloorCountLabel");
        /// <summary>
        /// The clear count labels are four separate keys: plain, special, special from a
        /// checkpoint, and target time. Each count therefore shows under its own text.
        /// </summary>
        public static string SpecialClearCountLabel => Terms.Get("DungeonDetailDialog.SpecialClearCountLabel");
        public static string SpecialClearFromCheckpointCountLabel => Terms.Get("DungeonDetailDialog.SpecialClearFromCheckpointCountLabel");
        public static string TargetTimeClearedCountLabel => Terms.Get("DungeonDetailDialog.TargetTimeClearedCountLabel");
        public static string TotalPlayCountLabel => Terms.Get("DungeonDetailDialog.TotalPlayCountLabel");
    }
}
