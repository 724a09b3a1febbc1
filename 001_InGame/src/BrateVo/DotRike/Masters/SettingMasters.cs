using System.Collections.Generic;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The rules of the dungeon. Probabilities are percents; thresholds are percents of the
    /// maximum.
    /// </summary>
    public class GameSettingMasterDungeon
    {
        public int PlayerMaxHp { get; private set; }

        public int PlayerMaxPower { get; private set; }

        public int PlayerAttackHitProbability { get; private set; }

        public int PlayerArrowHitProbability { get; private set; }

        public int PlayerItemHitProbability { get; private set; }

        public int PlayerCriticalHitProbability { get; private set; }

        /// <summary>
        /// Percent of the normal damage a critical hit deals.
        /// </summary>
        public int PlayerCriticalDamageCoefficient { get; private set; }

        public int EnemyAttackHitProbability { get; private set; }

        public int EnemyArrowHitProbability { get; private set; }

        public int TrapArrowHitProbability { get; private set; }

        public int DeepSleepWakeUpProbability { get; private set; }

        public int PlayerHpAlertThreshold { get; private set; }

        public int PlayerSatietyAlertThreshold { get; private set; }

        /// <summary>
        /// Turns per point of satiety lost.
        /// </summary>
        public int PlayerSatietyDecTurns { get; private set; }

        public int PlayerSatietyIncreaseValueByPotion { get; private set; }

        public int PlayerHpNaturalHealing { get; private set; }

        public int EquipmentCorrectionValueLowerLimit { get; private set; }

        public int IncreaseUpperLimit { get; private set; }

        public int MessageHistoryCount { get; private set; }

        /// <summary>
        /// Turns between replay snapshots (at least 5).
        /// </summary>
        public int FloorReplayTurns { get; private set; }

        public int EnemyArrowItemId { get; private set; }

        public int TutorialCharacterMasterId { get; private set; }

        public int BreadItemMasterId { get; private set; }

        public ItemMaster BreadItemMaster { get; internal set; }

        public int RottenFoodItemMasterId { get; private set; }

        public ItemMaster RottenFoodItemMaster { get; internal set; }

        public int BoostProductMasterId { get; private set; }

        public ProductMaster BoostProductMaster { get; internal set; }

        public int SalvageProductMasterId { get; private set; }

        public ProductMaster SalvageProductMaster { get; internal set; }

        public ActionLimitInfo[] ActionLimitInfos { get; private set; }

        public GuardianEvent[] GuardianEvents { get; private set; }
    }

    public class GameSettingMasterExpedition
    {
        /// <summary>
        /// How many expeditions a day may be finished at once by watching an advertisement.
        /// </summary>
        public int CompleteInstantlyLimit { get; private set; }

        public IEnumerable<ExpeditionTicketMaster> ExpeditionTicketMasters { get; private set; }

        /// <summary>
        /// Tickets above this count cannot be bought.
        /// </summary>
        public int ExpeditionTicketPurchaseUpperLimit { get; private set; }
    }

    public class GameSettingMasterShop
    {
        public int TotalMedalUpperLimit { get; private set; }

        /// <summary>
        /// Advertisements that may be watched for medals in one campaign, and the medals each gives.
        /// </summary>
        public int AdViewerCount { get; private set; }

        public int AdRewardMedalCount { get; private set; }

        /// <summary>
        /// Hours a campaign of advertisements lasts.
        /// </summary>
        public int AdCampaignHours { get; private set; }
    }

    /// <summary>
    /// Settings of the drama player, handed to the drama view with each libretto.
    /// </summary>
    public class GameSettingMasterDrama
    {
    }

    public class HomeSettingMaster
    {
        public string AppleId { get; private set; }

        public int HideAdBannerProductMasterId { get; private set; }

        public ProductMaster HideAdBannerProductMaster { get; internal set; }

        /// <summary>
        /// Buying this product makes the storehouse larger.
        /// </summary>
        public int ExtendStorehouseCapacityProductMasterId { get; private set; }

        public ProductMaster ExtendStorehouseCapacityProductMaster { get; internal set; }

        public int StorehouseCapacity { get; private set; }

        public int ExtendedStorehouseCapacity { get; private set; }

        /// <summary>
        /// Gifts each player gets once.
        /// </summary>
        public int[] OneTimeGiftMasterIds { get; private set; }

        public IEnumerable<GiftMaster> OneTimeGiftMasters { get; internal set; }

        /// <summary>
        /// The gift given once a day.
        /// </summary>
        public int? DailyGiftMasterId { get; private set; }

        public GiftMaster DailyGiftMaster { get; internal set; }

        /// <summary>
        /// The dramas the fairy plays in turn when she gives bread, and the hint dramas.
        /// </summary>
        public int[] FairyBreadGiftDramaIds { get; private set; }

        public int[] HintDramaIds { get; private set; }

        /// <summary>
        /// Clearing one of these dungeons asks for a review once.
        /// </summary>
        public int[] ReviewRequestDungeonMasterIds { get; private set; }
    }

    public class GallerySettingMaster
    {
        public int FavoriteMaxCount { get; private set; }

        public IEnumerable<GalleryReward> GalleryRewards { get; private set; }

        public IEnumerable<GalleryReward> RanchRewards { get; private set; }
    }

    public class DungeonShopSettingMaster
    {
        public IEnumerable<ShopMasterMedal> DungeonShopMasters { get; private set; }
    }

    public class OptionMenuSettingMaster
    {
        public IEnumerable<OptionMenu> Items { get; private set; }
    }
}
