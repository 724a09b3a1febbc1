/*
 * Gives the lap record dialog's one Title text through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class AdventureResultLapRecordDialog
    {
        public static string Title => Terms.Get("AdventureResultLapRecordDialog.Title");
    }
}
