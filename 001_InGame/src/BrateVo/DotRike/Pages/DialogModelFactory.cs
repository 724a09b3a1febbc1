/*
 * Builds the view models for the game's dialogs. Each Create method constructs one dialog model
 * from its own arguments, sometimes adding shared sub-models that it reads from the single
 * GameModel given to the constructor. The sub-model properties cache nothing: each one reads
 * through Game when a Create method runs, so a dialog gets whatever sub-model the GameModel holds
 * at that moment. Every Create method uses new and the factory keeps no reference to the result,
 * so two calls always give two separate models. The only setup needed before any Create call is
 * constructing the factory with a GameModel.
 */
using System;
using System.Collections.Generic;
using BrateVo.DotRike.Development;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using InGame;

namespace BrateVo.DotRike.Pages
{
	/// <summary>
	/// Holds no state besides Game, so the Create methods differ only in which arguments they
	/// forward and which sub-models they add.
	/// </summary>
	public class DialogModelFactory
	{
		/// <summary>
		/// Set once by the constructor and never reassigned, because the setter is private and no
		/// other member writes it. Every forwarding property below dereferences it, so a null game
		/// makes those properties throw NullReferenceException.
		/// </summary>
		public GameModel Game { get; private set; }

		/// <summary>
		/// This getter is evaluated on each access rather than captured at construction. If
		/// GameModel later replaces its DungeonModel, dialogs created after that receive the new
		/// one. The same holds for every forwarding property below.
		/// </summary>
		public DungeonModel DungeonModel { get { return Game.DungeonModel; } }

		public ReadDramaModel ReadDramaModel { get { return Game.ReadDramaModel; } }

		public ItemModel ItemModel { get { return Game.ItemModel; } }

		public ExpeditionModel ExpeditionModel { get { return Game.ExpeditionModel; } }

		public CharacterModel CharacterModel { get { return Game.CharacterModel; } }

		public OptionModel OptionModel { get { return Game.OptionModel; } }

		public ProductModel ProductModel { get { return Game.ProductModel; } }

		public ShopModel ShopModel { get { return Game.ShopModel; } }

		public GalleryModel GalleryModel { get { return Game.GalleryModel; } }

		public HomeModel HomeModel { get { return Game.HomeModel; } }

		public BackupModel BackupModel { get { return Game.BackupModel; } }

		/// <summary>
		/// Masters is forwarded by many Create methods, but its position in the argument list is
		/// not uniform. It comes first for AdventureResultDetailDialogModel and last for the
		/// id-based AdventureResultSelectionDialogModel, so check each constructor's signature when
		/// adding or reordering arguments.
		/// </summary>
		public MasterRepository Masters { get { return Game.Masters; } }

		/// <summary>
		/// Does not check game for null. A null game only surfaces when a Create method reads a
		/// forwarding property, so CreateError, which uses only its own strings, still succeeds
		/// while CreateDungeonSetting throws.
		/// </summary>
		public DialogModelFactory(GameModel game)
		{
			Game = game;
		}

		/// <summary>
		/// Both maps are passed in prev-then-now order and are not copied by the factory, so
		/// swapping the arguments reverses which map the model receives as the previous state.
		/// </summary>
		public AchievementAnimationDialogModel CreateAchievementAnimation(Dictionary<DungeonAchievementType, bool> prevAchievement, Dictionary<DungeonAchievementType, bool> nowAchievement)
		{
			return new AchievementAnimationDialogModel(prevAchievement, nowAchievement);
		}

		public AchievementDetailDialogModel CreateAchievementDetail(Dictionary<DungeonAchievementType, bool> achievement)
		{
			return new AchievementDetailDialogModel(achievement);
		}

		/// <summary>
		/// Forwards protectButtonEnabled unchanged. The Replay variant below takes no such flag and
		/// builds a different model type from the same Masters, result and DungeonModel.
		/// </summary>
		public AdventureResultDetailDialogModel CreateAdventureResultDetail(AdventureResult result, bool protectButtonEnabled)
		{
			return new AdventureResultDetailDialogModel(Masters, result, DungeonModel, protectButtonEnabled);
		}

		public AdventureResultDetailReplayDialogModel CreateAdventureResultDetailReplay(AdventureResult result)
		{
			return new AdventureResultDetailReplayDialogModel(Masters, result, DungeonModel);
		}

		public AdventureResultLapRecordDialogModel CreateAdventureResultLapRecord(AdventureResult adventureResult)
		{
			return new AdventureResultLapRecordDialogModel(adventureResult);
		}

		public AdventureResultLapRecordReplayDialogModel CreateAdventureResultLapRecordReplay(AdventureResult adventureResult)
		{
			return new AdventureResultLapRecordReplayDialogModel(adventureResult);
		}

		/// <summary>
		/// Two overloads build the same model type. This one adds a dungeon id, a result and
		/// Masters, while the parameterless overload passes DungeonModel alone.
		/// </summary>
		public AdventureResultSelectionDialogModel CreateAdventureResultSelection(int dungeonMasterId, AdventureResult adventureResult)
		{
			return new AdventureResultSelectionDialogModel(DungeonModel, dungeonMasterId, adventureResult, Masters);
		}

		public AdventureResultSelectionDialogModel CreateAdventureResultSelection()
		{
			return new AdventureResultSelectionDialogModel(DungeonModel);
		}

		public DebugDramaTestDialogModel CreateDebugDramaTest()
		{
			return new DebugDramaTestDialogModel(Masters);
		}

		/// <summary>
		/// InGame.Dungeon is written in full because, inside BrateVo.DotRike.Pages, the bare name
		/// Dungeon resolves to the namespace BrateVo.DotRike.Pages.Dungeon before any using
		/// directive is consulted.
		/// </summary>
		public DebugDungeonDialogModel CreateDebugDungeon(MainSystem sys, InGame.Dungeon dungeon)
		{
			// The debug dungeon and debug info models receive the whole GameModel rather than
			// chosen sub-models, as does CreateTitleSetting.
			return new DebugDungeonDialogModel(Game, sys, dungeon);
		}

		public DebugInfoDialogModel CreateDebugInfo(DebugInfoViewModel debugInfo)
		{
			return new DebugInfoDialogModel(Game, debugInfo);
		}

		/// <summary>
		/// The second value is nullable, so callers may pass null for it; the factory forwards it
		/// as it is, without substituting a default.
		/// </summary>
		public DebugRangeEditorDialogModel CreateDebugRangeEditor(string title, string description, RangedValue val1, RangedValue? val2)
		{
			return new DebugRangeEditorDialogModel(title, description, val1, val2);
		}

		public DebugTipsTestDialogModel CreateDebugTipsTest()
		{
			return new DebugTipsTestDialogModel(Masters);
		}

		public CommonInputDialogModel CreateCommonInput(string titleText, string defaultText)
		{
			return new CommonInputDialogModel(titleText, defaultText);
		}

		/// <summary>
		/// All five values are forwarded in order with no checks, so a zero or negative turn count
		/// or nextExp reaches the model unchanged.
		/// </summary>
		public DungeonCharacterStatusDialogModel CreateDungeonCharacterStatus(Player player, int dungeonTurnCount, int nextExp, PlayTimer playTimer, string actorPath)
		{
			return new DungeonCharacterStatusDialogModel(player, dungeonTurnCount, nextExp, playTimer, actorPath);
		}

		public DungeonItemOperationDialogModel CreateDungeonItemOperation(DungeonItemOperationMode mode, Player player, DungeonItem item)
		{
			return new DungeonItemOperationDialogModel(mode, player, item);
		}

		/// <summary>
		/// getFootItem is passed as a delegate and is not invoked here, so the foot item is looked
		/// up only when the delegate is called. This overload takes isPutting, where the other
		/// takes a DungeonItemOperationMode.
		/// </summary>
		public DungeonItemOperationDialogModel CreateDungeonItemOperation(Player player, DungeonItem item, bool isPutting, Func<FieldItemContentModel> getFootItem)
		{
			return new DungeonItemOperationDialogModel(player, item, isPutting, getFootItem);
		}

		public DungeonItemRetrievalDialogModel CreateDungeonItemRetrieval(Item[] items)
		{
			return new DungeonItemRetrievalDialogModel(items, Masters);
		}

		/// <summary>
		/// scrollPosition is passed straight through; the factory does not clamp or validate it.
		/// </summary>
		public DungeonItemSelectionDialogModel CreateDungeonItemSelection(Player player, bool isCrystal, float scrollPosition, bool isEnemyCaptuableDungeon)
		{
			return new DungeonItemSelectionDialogModel(player, isCrystal, scrollPosition, isEnemyCaptuableDungeon, Masters);
		}

		public DungeonItemSelectionReplayDialogModel CreateDungeonItemSelectionReplay(Player player, DungeonItem footItem)
		{
			return new DungeonItemSelectionReplayDialogModel(player, footItem);
		}

		public DungeonItemSelectionReplayDialogModel CreateDungeonItemSelectionReplay(Player player, DungeonItem useItem, DungeonItem footItem)
		{
			return new DungeonItemSelectionReplayDialogModel(player, useItem, footItem);
		}

		public DungeonMenuDialogModel CreateDungeonMenu(bool isTutorial)
		{
			return new DungeonMenuDialogModel(isTutorial);
		}

		/// <summary>
		/// Each message is a string array. The sequence is not enumerated here, so a lazy query
		/// passed in runs only when something later enumerates it.
		/// </summary>
		public DungeonMessageHistoryDialogModel CreateDungeonMessageHistory(IEnumerable<string[]> messages)
		{
			return new DungeonMessageHistoryDialogModel(messages);
		}

		/// <summary>
		/// isEquipped is a predicate that the factory never calls, while isEquippedItemCursed is a
		/// separate, already computed flag.
		/// </summary>
		public DungeonSalvagedItemDialogModel CreateDungeonSalvagedItem(IEnumerable<Item> items, Func<Item, bool> isEquipped, bool isEquippedItemCursed)
		{
			return new DungeonSalvagedItemDialogModel(items, isEquipped, isEquippedItemCursed);
		}

		public DungeonSettingDialogModel CreateDungeonSetting()
		{
			return new DungeonSettingDialogModel(OptionModel);
		}

		public DungeonTargetItemSelectionDialogModel CreateDungeonTargetItemSelection(DungeonItemOperationMode mode, IEnumerable<DungeonItem> items)
		{
			return new DungeonTargetItemSelectionDialogModel(mode, items);
		}

		public DungeonTargetItemSelectionDialogModel CreateDungeonTargetItemSelection(IEnumerable<DungeonItem> items)
		{
			return new DungeonTargetItemSelectionDialogModel(items);
		}

		/// <summary>
		/// Three overloads share one model type: with an operation mode, with items only, or with
		/// an isEquipped predicate. The overload chosen decides which
		/// DungeonTargetItemSelectionDialogModel constructor runs.
		/// </summary>
		public DungeonTargetItemSelectionDialogModel CreateDungeonTargetItemSelection(IEnumerable<DungeonItem> items, Func<DungeonItem, bool> isEquipped)
		{
			return new DungeonTargetItemSelectionDialogModel(items, isEquipped);
		}

		/// <summary>
		/// The one-argument overload below does not supply isSuppressible or isCancellable and
		/// leaves them to that constructor.
		/// </summary>
		public DungeonTipsDialogModel CreateDungeonTips(TipsMaster master, bool isSuppressible, bool isCancellable)
		{
			return new DungeonTipsDialogModel(master, isSuppressible, isCancellable);
		}

		public DungeonTipsDialogModel CreateDungeonTips(TipsMaster master)
		{
			return new DungeonTipsDialogModel(master);
		}

		public DungeonTrapOperationDialogModel CreateDungeonTrapOperation(Trap trap)
		{
			return new DungeonTrapOperationDialogModel(trap);
		}

		public ExpBoostDialogModel CreateExpBoost()
		{
			return new ExpBoostDialogModel(Masters, HomeModel);
		}

		public HeadgearSelectionDialogModel CreateHeadgearSelection(int selectedCharacterMasterId)
		{
			return new HeadgearSelectionDialogModel(ItemModel, selectedCharacterMasterId);
		}

		public ImageDialogModel CreateImage(string description, int imageId)
		{
			return new ImageDialogModel(description, imageId);
		}

		public EnemyGalleryDetailDialogModel CreateEnemyGalleryDetail(int index, EnemyGallerySelectionContentModel[] contentModels)
		{
			return new EnemyGalleryDetailDialogModel(index, contentModels);
		}

		/// <summary>
		/// Builds the model that ErrorDialog binds. The three strings become Title, Description and
		/// CloseBtnLabel in that order, so swapping arguments swaps the text shown in the title,
		/// the body and the close button.
		/// </summary>
		public ErrorDialogModel CreateError(string title, string description, string closeBtnLabel)
		{
			return new ErrorDialogModel(title, description, closeBtnLabel);
		}

		public FaqDialogModel CreateFaq(string title, DocumentItem[] items)
		{
			return new FaqDialogModel(title, items);
		}

		public FavoriteMonstersDialogModel CreateFavoriteMonsters()
		{
			return new FavoriteMonstersDialogModel(GalleryModel, Masters);
		}

		public GallerySelectionDialogModel CreateGallerySelection(GalleryMasterType type, DungeonAchievementRecorder dungeonAchievementRecorder)
		{
			return new GallerySelectionDialogModel(type, dungeonAchievementRecorder, GalleryModel, Masters);
		}

		public GameGuideDialogModel CreateGameGuide(string title, DocumentItem[] items)
		{
			return new GameGuideDialogModel(title, items);
		}

		/// <summary>
		/// dungeonMasterId and selectedCharacterMasterId are nullable and forwarded as is, while
		/// baseCharacterMasterId must always be supplied.
		/// </summary>
		public CharacterSelectionDialogModel CreateCharacterSelection(int? dungeonMasterId, int baseCharacterMasterId, int? selectedCharacterMasterId)
		{
			return new CharacterSelectionDialogModel(Masters, CharacterModel, ItemModel, DungeonModel, dungeonMasterId, baseCharacterMasterId, selectedCharacterMasterId);
		}

		public ChargeShopDialogModel CreateChargeShop(ChargeShopProductType type)
		{
			return new ChargeShopDialogModel(Masters, ShopModel, ItemModel, type);
		}

		/// <summary>
		/// The cloud play time and modification time may be null and pass through unchanged; the
		/// local play time is required.
		/// </summary>
		public CloudSaveAndRestoreDialogModel CreateCloudSaveAndRestore(bool isSaveToCloud, TimeSpan? cloudPlayTime, DateTimeOffset? cloudModifiedTime, TimeSpan localPlayTime)
		{
			return new CloudSaveAndRestoreDialogModel(isSaveToCloud, cloudPlayTime, cloudModifiedTime, localPlayTime);
		}

		public CreditTitleDialogModel CreateCreditTitle(bool isAutomaticOnly)
		{
			return new CreditTitleDialogModel(isAutomaticOnly);
		}

		public DungeonCheckpointDialogModel CreateDungeonCheckpoint(int dungeonMasterId, Checkpoint checkpoint)
		{
			return new DungeonCheckpointDialogModel(Masters, dungeonMasterId, checkpoint);
		}

		public DungeonConfirmationDialogModel CreateDungeonConfirmation(int dungeonMasterId, int characterMasterId)
		{
			return new DungeonConfirmationDialogModel(dungeonMasterId, characterMasterId, Masters, ItemModel, DungeonModel);
		}

		public DungeonDetailDialogModel CreateDungeonDetail(DungeonMaster dungeonMaster)
		{
			return new DungeonDetailDialogModel(DungeonModel, dungeonMaster);
		}

		public DungeonSelectionDialogModel CreateDungeonSelection()
		{
			return new DungeonSelectionDialogModel(DungeonModel);
		}

		public DungeonShopDialogModel CreateDungeonShop()
		{
			return new DungeonShopDialogModel(Masters, ProductModel);
		}

		public EnemyCaptureDialogModel CreateEnemyCapture(bool isTamed, Enemy enemy)
		{
			return new EnemyCaptureDialogModel(isTamed, enemy);
		}

		public ExpeditionDetailDialogModel CreateExpeditionDetail(int expeditionMasterId)
		{
			return new ExpeditionDetailDialogModel(Masters, ItemModel, expeditionMasterId);
		}

		public ExpeditionProgressDialogModel CreateExpeditionProgress(CurrentExpedition currentExpedition)
		{
			return new ExpeditionProgressDialogModel(currentExpedition);
		}

		public ExpeditionResultDialogModel CreateExpeditionResult(Item rewardItem, ResultType resultType)
		{
			return new ExpeditionResultDialogModel(rewardItem, resultType);
		}

		public ExpeditionSelectionDialogModel CreateExpeditionSelection()
		{
			return new ExpeditionSelectionDialogModel(ExpeditionModel, Masters);
		}

		public GalleryRewardDetailDialogModel CreateGalleryRewardDetail(GiftMaster giftMaster)
		{
			return new GalleryRewardDetailDialogModel(giftMaster);
		}

		public GalleryRewardSelectionDialogModel CreateGalleryRewardSelection(bool isRanchReward)
		{
			return new GalleryRewardSelectionDialogModel(Masters, GalleryModel, isRanchReward);
		}

		public GotBreadDialogModel CreateGotBread(ItemMaster itemMaster)
		{
			return new GotBreadDialogModel(itemMaster);
		}

		public HeadgearDetailDialogModel CreateHeadgearDetail(ItemMaster itemMaster, int characterMasterId)
		{
			return new HeadgearDetailDialogModel(Masters, itemMaster, characterMasterId);
		}

		public HomeFeedItemSellingDialogModel CreateHomeFeedItemSelling(IEnumerable<Item> items)
		{
			return new HomeFeedItemSellingDialogModel(items);
		}

		public HomeItemOperationDialogModel CreateHomeItemOperation(Item item, bool canEquip, bool isEquipped, ItemStorageType selectionType)
		{
			return new HomeItemOperationDialogModel(ItemModel, item, canEquip, isEquipped, selectionType);
		}

		public HomeItemSelectionDialogModel CreateHomeItemSelection(ItemStorageType type, int? selectedCharacterMasterId)
		{
			return new HomeItemSelectionDialogModel(ItemModel, CharacterModel, type, selectedCharacterMasterId);
		}

		public HomeItemSellingDialogModel CreateHomeItemSelling(Item[] items)
		{
			return new HomeItemSellingDialogModel(ItemModel, items);
		}

		public LicenseDialogModel CreateLicense(string title)
		{
			return new LicenseDialogModel(title);
		}

		public MedalDetailDialogModel CreateMedalDetail()
		{
			return new MedalDetailDialogModel(Masters, ItemModel, ShopModel);
		}

		public MedalShopDialogModel CreateMedalShop(int characterMasterId)
		{
			return new MedalShopDialogModel(ShopModel, characterMasterId);
		}

		public OneTimeGiftItemDialogModel CreateOneTimeGiftItem(GiftMaster giftMaster)
		{
			return new OneTimeGiftItemDialogModel(giftMaster);
		}

		public PlayRecordDialogModel CreatePlayRecord()
		{
			return new PlayRecordDialogModel(Masters, DungeonModel, GalleryModel);
		}

		/// <summary>
		/// The second overload adds a description. Both pass ProductModel first, then the master
		/// and the two format strings in the same order.
		/// </summary>
		public PurchaseDialogModel CreatePurchase(ProductMaster master, string confirmationTextFormat, string resultTextFormat)
		{
			return new PurchaseDialogModel(ProductModel, master, confirmationTextFormat, resultTextFormat);
		}

		public PurchaseDialogModel CreatePurchase(ProductMaster master, string confirmationTextFormat, string resultTextFormat, string description)
		{
			return new PurchaseDialogModel(ProductModel, master, confirmationTextFormat, resultTextFormat, description);
		}

		public PuzzleFloorSelectionDialogModel CreatePuzzleFloorSelection(int dungeonMasterId)
		{
			return new PuzzleFloorSelectionDialogModel(dungeonMasterId, DungeonModel, ItemModel);
		}

		public RankingSelectionDialogModel CreateRankingSelection()
		{
			return new RankingSelectionDialogModel(DungeonModel, ReadDramaModel);
		}

		public SealedDetailDialogModel CreateSealedDetail(SealType sealType)
		{
			return new SealedDetailDialogModel(sealType);
		}

		public ShopDialogModel CreateShop(int characterMasterId)
		{
			return new ShopDialogModel(ShopModel, characterMasterId);
		}

		public ShopPurchaseDialogModel CreateShopPurchase(int shopMasterId, int characterMasterId)
		{
			return new ShopPurchaseDialogModel(Masters, ItemModel, ShopModel, shopMasterId, characterMasterId);
		}

		public TicketShopDialogModel CreateTicketShop()
		{
			return new TicketShopDialogModel(Masters, ExpeditionModel);
		}

		public ItemGalleryDetailDialogModel CreateItemGalleryDetail(int index, ItemGallerySelectionContentModel[] contentModels)
		{
			return new ItemGalleryDetailDialogModel(index, contentModels);
		}

		/// <summary>
		/// The LocalizationManager comes from the caller rather than from GameModel, unlike Masters
		/// beside it.
		/// </summary>
		public LanguageSelectionDialogModel CreateLanguageSelection(LocalizationManager manager)
		{
			return new LanguageSelectionDialogModel(Masters, manager);
		}

		public MemoriesDialogModel CreateMemories()
		{
			return new MemoriesDialogModel(Masters, GalleryModel);
		}

		public OptionMenuDialogModel CreateOptionMenu()
		{
			return new OptionMenuDialogModel(OptionModel, DungeonModel, HomeModel, Masters);
		}

		public RewardListDialogModel CreateRewardList(RewardItemContentModel[] contents)
		{
			return new RewardListDialogModel(contents);
		}

		public SoundSettingDialogModel CreateSoundSetting()
		{
			return new SoundSettingDialogModel(OptionModel);
		}

		public GdprConsentRequestDialogModel CreateGdprConsentRequest()
		{
			return new GdprConsentRequestDialogModel(Masters);
		}

		public OptOutDialogModel CreateOptOut(OptionMenuPrivacyPolicy privacyPolicy)
		{
			return new OptOutDialogModel(privacyPolicy);
		}

		public SupportMenuDialogModel CreateSupportMenu(OptionMenuSupport optionMenuSupport)
		{
			return new SupportMenuDialogModel(optionMenuSupport);
		}

		/// <summary>
		/// Receives Game plus three sub-models read from it, so the model gets both the whole
		/// GameModel and direct references to its OptionModel, DungeonModel and BackupModel.
		/// </summary>
		public TitleSettingDialogModel CreateTitleSetting(bool isDungeonSuspended, bool isCloudMenu)
		{
			return new TitleSettingDialogModel(Game, OptionModel, DungeonModel, BackupModel, isDungeonSuspended, isCloudMenu);
		}
	}
}
