/*
 * Supplies the texts of the adventure result detail dialog. Each is read on every access by
 * passing a key made of the class name, a dot and the property name to Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class AdventureResultDetailDialog
    {
        public static string Accessory => Terms.Get("AdventureResultDetailDialog.Accessory");
        public static string AcquiredGold => Terms.Get("AdventureResultDetailDialog.AcquiredGold");
        public static string HP => Terms.Get("AdventureResultDetailDialog.HP");
        public static string Level => Terms.Get("AdventureResultDetailDialog.Level");
        public static string Power => Terms.Get("AdventureResultDetailDialog.Power");
        /// <summary>
        /// PowerFormat is a separate key from Power. This class returns its text unformatted, so
        /// any placeholders are filled by the caller.
        /// </summary>
        public static string PowerFormat => Terms.Get("AdventureResultDetailDialog.PowerFormat");
        public static string Protect => Terms.Get("AdventureResultDetailDialog.Protect");
        public static string Protected => Terms.Get("AdventureResultDetailDialog.Protected");
        public static string Replay => Terms.Get("AdventureResultDetailDialog.Replay");
        /// <summary>
        /// ReplayDataFileValidationChecker puts this message in a failed result, both for a version
        /// mismatch and for a read exception.
        /// </summary>
        public static string ReplayDataFormatIsOld => Terms.Get("AdventureResultDetailDialog.ReplayDataFormatIsOld");
        public static string Shield => Terms.Get("AdventureResultDetailDialog.Shield");
        public static string StartFloor => Terms.Get("AdventureResultDetailDialog.StartFloor");
        public static string Title => Terms.Get("AdventureResultDetailDialog.Title");
        public static string WarnProtectLimit => Terms.Get("AdventureResultDetailDialog.WarnProtectLimit");
        public static string Weapon => Terms.Get("AdventureResultDetailDialog.Weapon");
    }
}
