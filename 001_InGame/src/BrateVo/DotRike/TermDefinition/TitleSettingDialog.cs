/*
 * Supplies the cloud save texts: the menu title, save and restore labels, a restore confirmation,
 * success messages, the not-found message, and errors for a suspended dungeon or an uncleared
 * tutorial. Every property looks its literal key up on each read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class TitleSettingDialog
    {
        public static string CloudDataNotFound => Terms.Get("TitleSettingDialog.CloudDataNotFound");
        public static string CloudMenuTitle => Terms.Get("TitleSettingDialog.CloudMenuTitle");
        public static string ConfirmRestoreFromCloud => Terms.Get("TitleSettingDialog.ConfirmRestoreFromCloud");
        public static string RestoreFromCloud => Terms.Get("TitleSettingDialog.RestoreFromCloud");
        /// <summary>
        /// Save and restore each have their own dungeon-suspended error key, so the two messages
        /// can differ.
        /// </summary>
        public static string RestoreFromCloudIsDungeonSuspendedError => Terms.Get("TitleSettingDialog.RestoreFromCloudIsDungeonSuspendedError");
        public static string RestoreFromCloudIsSuccessful => Terms.Get("TitleSettingDialog.RestoreFromCloudIsSuccessful");
        public static string SaveToCloud => Terms.Get("TitleSettingDialog.SaveToCloud");
        public static string SaveToCloudIsDungeonSuspendedError => Terms.Get("TitleSettingDialog.SaveToCloudIsDungeonSuspendedError");
        public static string SaveToCloudIsSuccessful => Terms.Get("TitleSettingDialog.SaveToCloudIsSuccessful");
        public static string SaveToCloudIsTutorialNotClearedError => Terms.Get("TitleSettingDialog.SaveToCloudIsTutorialNotClearedError");
    }
}
