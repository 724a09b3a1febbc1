/*
 * Supplies the cloud save and restore dialog's labels and descriptions, each fetched by its fixed
 * key through Terms.Get on every read. The save and restore descriptions are separate keys.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class CloudSaveAndRestoreDialog
    {
        public static string CloudDataLabel => Terms.Get("CloudSaveAndRestoreDialog.CloudDataLabel");
        public static string LastSavedLabel => Terms.Get("CloudSaveAndRestoreDialog.LastSavedLabel");
        public static string LocalDataLabel => Terms.Get("CloudSaveAndRestoreDialog.LocalDataLabel");
        public static string RestoreDescription => Terms.Get("CloudSaveAndRestoreDialog.RestoreDescription");
        public static string SaveDescription => Terms.Get("CloudSaveAndRestoreDialog.SaveDescription");
    }
}
