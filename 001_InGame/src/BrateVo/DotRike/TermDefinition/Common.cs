/*
 * Supplies texts shared across screens. Each of the 60 properties passes a fixed key, made of the
 * class name, a dot and the property name, to Terms.Get on every read, so no text is cached in
 * this class. The properties run in the ordinal order of their keys, so uppercase sorts before
 * lowercase, which puts CanNotMoveItem before Cancel.
 */
namespace BrateVo.DotRike.TermDefinition
{
    /// <summary>
    /// Every key literal repeats its property's spelling letter for letter, underscores included.
    /// Respelling one side alone makes the property look up a different key.
    /// </summary>
    public static class Common
    {
        public static string Ability => Terms.Get("Common.Ability");
        public static string Attack => Terms.Get("Common.Attack");
        public static string Back => Terms.Get("Common.Back");
        public static string Boost => Terms.Get("Common.Boost");
        public static string BuyInAppPurchases => Terms.Get("Common.BuyInAppPurchases");
        public static string BuyWithGold => Terms.Get("Common.BuyWithGold");
        public static string CanNotMoveItem => Terms.Get("Common.CanNotMoveItem");
        public static string Cancel => Terms.Get("Common.Cancel");
        public static string Change => Terms.Get("Common.Change");
        public static string Checkpoint => Terms.Get("Common.Checkpoint");
        public static string Close => Terms.Get("Common.Close");
        public static string Confirmation => Terms.Get("Common.Confirmation");
        public static string CountFormat => Terms.Get("Common.CountFormat");
        public static string Crystal => Terms.Get("Common.Crystal");
        /// <summary>
        /// The TimeSpanFormat trio covers days, hours and minutes. Each is a separate key returned
        /// unformatted.
        /// </summary>
        public static string DaysTimeSpanFormat => Terms.Get("Common.DaysTimeSpanFormat");
        public static string Decide => Terms.Get("Common.Decide");
        public static string Defence => Terms.Get("Common.Defence");
        public static string DeleteDungeonInterruptionDataAndLogout => Terms.Get("Common.DeleteDungeonInterruptionDataAndLogout");
        public static string ElapsedTime => Terms.Get("Common.ElapsedTime");
        public static string Equipment => Terms.Get("Common.Equipment");
        public static string Error => Terms.Get("Common.Error");
        /// <summary>
        /// The ExceptionDialogManager_ prefix is part of this key inside the Common group, not a
        /// separate group of its own.
        /// </summary>
        public static string ExceptionDialogManager_ConfirmDeleteDungeonInterruptionData => Terms.Get("Common.ExceptionDialogManager_ConfirmDeleteDungeonInterruptionData");
        public static string ExperiencePoint => Terms.Get("Common.ExperiencePoint");
        public static string Headgear => Terms.Get("Common.Headgear");
        public static string HoursTimeSpanFormat => Terms.Get("Common.HoursTimeSpanFormat");
        public static string Item => Terms.Get("Common.Item");
        public static string MinutesTimeSpanFormat => Terms.Get("Common.MinutesTimeSpanFormat");
        public static string MonsterCrystal => Terms.Get("Common.MonsterCrystal");
        public static string NoItemsFoundMessage => Terms.Get("Common.NoItemsFoundMessage");
        public static string None => Terms.Get("Common.None");
        public static string NotEnoughGoldMessage => Terms.Get("Common.NotEnoughGoldMessage");
        public static string Notice => Terms.Get("Common.Notice");
        public static string NumberOfTurns => Terms.Get("Common.NumberOfTurns");
        public static string Off => Terms.Get("Common.Off");
        public static string Ok => Terms.Get("Common.Ok");
        public static string On => Terms.Get("Common.On");
        /// <summary>
        /// The four Past_ keys cover days, hours, minutes and seconds and are read independently.
        /// Choosing among them, and filling them in, is left to the caller.
        /// </summary>
        public static string Past_DaysFormat => Terms.Get("Common.Past_DaysFormat");
        public static string Past_HoursFormat => Terms.Get("Common.Past_HoursFormat");
        public static string Past_MinutesFormat => Terms.Get("Common.Past_MinutesFormat");
        public static string Past_SecondsFormat => Terms.Get("Common.Past_SecondsFormat");
        public static string PlayAdvertisingMovieErrorMessage => Terms.Get("Common.PlayAdvertisingMovieErrorMessage");
        public static string Put => Terms.Get("Common.Put");
        public static string RemoveEquipment => Terms.Get("Common.RemoveEquipment");
        /// <summary>
        /// The key spells SaveDataDamegedDesciption exactly as the property does, and a term entry
        /// must use the same spelling to be found.
        /// </summary>
        public static string SaveDataDamegedDesciption => Terms.Get("Common.SaveDataDamegedDesciption");
        public static string Score => Terms.Get("Common.Score");
        public static string Sell => Terms.Get("Common.Sell");
        public static string SkipAdvertisingMovieMessage => Terms.Get("Common.SkipAdvertisingMovieMessage");
        public static string Status => Terms.Get("Common.Status");
        public static string Suspend => Terms.Get("Common.Suspend");
        public static string Swap => Terms.Get("Common.Swap");
        public static string Take => Terms.Get("Common.Take");
        public static string Throw => Terms.Get("Common.Throw");
        public static string Tread => Terms.Get("Common.Tread");
        public static string Unidentified => Terms.Get("Common.Unidentified");
        /// <summary>
        /// The four UnlockCondition keys split into two plain texts, BuyGold and
        /// BuyInApplicationPurchase, and two Format texts for a dungeon and an expedition. Any
        /// filling of the Format texts is done by the caller.
        /// </summary>
        public static string UnlockConditionBuyGold => Terms.Get("Common.UnlockConditionBuyGold");
        public static string UnlockConditionBuyInApplicationPurchase => Terms.Get("Common.UnlockConditionBuyInApplicationPurchase");
        public static string UnlockConditionDungeonFormat => Terms.Get("Common.UnlockConditionDungeonFormat");
        public static string UnlockConditionExpeditionFormat => Terms.Get("Common.UnlockConditionExpeditionFormat");
        public static string Use => Terms.Get("Common.Use");
        public static string Warning => Terms.Get("Common.Warning");
    }
}
