/*
 * Supplies the option menu texts: the title, HowToPlay, volume settings, gamepad, restore and
 * sign-in messages, and a language-change format. Each is a fresh lookup, so a read after
 * Terms.Masters is replaced returns the new wording.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class OptionMenuDialog
    {
        public static string ChangeLanguageSettingFormat => Terms.Get("OptionMenuDialog.ChangeLanguageSettingFormat");
        public static string ConfirmRestore => Terms.Get("OptionMenuDialog.ConfirmRestore");
        public static string GamePadNotConnected => Terms.Get("OptionMenuDialog.GamePadNotConnected");
        public static string HowToPlay => Terms.Get("OptionMenuDialog.HowToPlay");
        public static string RestoreExecuted => Terms.Get("OptionMenuDialog.RestoreExecuted");
        public static string SignInForIOSFormat => Terms.Get("OptionMenuDialog.SignInForIOSFormat");
        public static string Title => Terms.Get("OptionMenuDialog.Title");
        public static string VolumeSettings => Terms.Get("OptionMenuDialog.VolumeSettings");
    }
}
