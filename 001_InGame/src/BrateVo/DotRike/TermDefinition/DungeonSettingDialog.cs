/*
 * Supplies the dungeon setting dialog's texts, each fetched by its fixed key through Terms.Get on
 * every read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonSettingDialog
    {
        /// <summary>
        /// The AutoDash, DashSetting and LeftHandSetting groups each have separate _On and _Off
        /// keys, and the choice between them is made outside this class.
        /// </summary>
        public static string AutoDash_Off => Terms.Get("DungeonSettingDialog.AutoDash_Off");
        public static string AutoDash_On => Terms.Get("DungeonSettingDialog.AutoDash_On");
        /// <summary>
        /// The LabelFormat keys, like DefaultIsAutoDashFormat and UseGamePadFormat, come back as
        /// raw text for the caller to fill.
        /// </summary>
        public static string DashSetting_LabelFormat => Terms.Get("DungeonSettingDialog.DashSetting_LabelFormat");
        public static string DashSetting_Off => Terms.Get("DungeonSettingDialog.DashSetting_Off");
        public static string DashSetting_On => Terms.Get("DungeonSettingDialog.DashSetting_On");
        public static string DefaultIsAutoDashFormat => Terms.Get("DungeonSettingDialog.DefaultIsAutoDashFormat");
        public static string LeftHandSetting_LabelFormat => Terms.Get("DungeonSettingDialog.LeftHandSetting_LabelFormat");
        public static string LeftHandSetting_Off => Terms.Get("DungeonSettingDialog.LeftHandSetting_Off");
        public static string LeftHandSetting_On => Terms.Get("DungeonSettingDialog.LeftHandSetting_On");
        public static string SoundSetting => Terms.Get("DungeonSettingDialog.SoundSetting");
        public static string Title => Terms.Get("DungeonSettingDialog.Title");
        public static string UseGamePadFormat => Terms.Get("DungeonSettingDialog.UseGamePadFormat");
    }
}
