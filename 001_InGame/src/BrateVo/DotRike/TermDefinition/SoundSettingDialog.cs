/*
 * Supplies the sound settings title and the background music and sound effect labels through
 * Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class SoundSettingDialog
    {
        public static string BackgroundMusic => Terms.Get("SoundSettingDialog.BackgroundMusic");
        public static string SoundEffect => Terms.Get("SoundSettingDialog.SoundEffect");
        public static string Title => Terms.Get("SoundSettingDialog.Title");
    }
}
