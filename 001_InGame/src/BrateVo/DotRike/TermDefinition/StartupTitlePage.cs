/*
 * Supplies the title page texts for clearing the cache, confirming continuation, deleted or
 * discarded save data, and dungeon interruption data of a different version. Each is a
 * literal-keyed lookup made on every read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class StartupTitlePage
    {
        public static string ClearCacheDescription => Terms.Get("StartupTitlePage.ClearCacheDescription");
        public static string ConfirmContinueMessage => Terms.Get("StartupTitlePage.ConfirmContinueMessage");
        public static string DeletedSaveDataMessage => Terms.Get("StartupTitlePage.DeletedSaveDataMessage");
        public static string SaveDataWasDiscarded => Terms.Get("StartupTitlePage.SaveDataWasDiscarded");
        public static string VersionOfDungeonInterruptionDataIsDifferent => Terms.Get("StartupTitlePage.VersionOfDungeonInterruptionDataIsDifferent");
    }
}
