/*
 * Option menu entries, fourteen values numbered 0 through 13.
 */
namespace BrateVo.DotRike
{
    public enum OptionMenuType
    {
        Account = 0,
        Credit = 1,
        HowToPlay = 2,
        IsUseGamePad = 3,
        License = 4,
        Opening = 5,
        PrivacyPolicy = 6,
        PurchaseExpand = 7,
        PushNotification = 8,
        Release = 9,
        Restore = 10,
        SelectLanguage = 11,
        SoundSetting = 12,
        /// <summary>
        /// The highest value, 13; a new entry appended after it would take 14.
        /// </summary>
        Support_1 = 13,
    }
}
