/*
 * Loads the game's master data and links its rows together. LoadAsync fills this object from the
 * main data file, adds the terms and the optional dramas, then runs Join, which turns missing
 * tables into empty ones, builds id lookups and resolves each id reference into its row, throwing
 * when a referenced row is absent. After loading, the Get methods return null for unknown ids. The
 * finished repository is also published to TermDefinition.Terms.Masters. Bonus abilities for items
 * are drawn here through DrawBonusAbility, which DungeonMaster reaches through the Repository
 * reference that Join sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using GeneratedCommon.Serialization;
using WelneLio.Randoms;
using WelneLio.Resource;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The master data of one language: read-only tables loaded from the data files, looked up
    /// by id, with the rows that refer to each other joined after loading.
    /// </summary>
    public partial class MasterRepository
    {
        /// <summary>
        /// The data file holding every table but the terms.
        /// </summary>
        public const string MastersPath = "masters";

        /// <summary>
        /// The data file holding the terms the screens show; a language folder may hold its own.
        /// </summary>
        public const string TermsPath = "terms";

        /// <summary>
        /// The data file holding the dramas, if any.
        /// </summary>
        public const string DramasPath = "dramas";

        /// <summary>
        /// The version the data file states.
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// A table may be null right after deserialization when the file lacks it; Join replaces a
        /// null table with an empty array, so after LoadAsync every table can be enumerated.
        /// </summary>
        public IEnumerable<ItemMaster> Items { get; private set; }

        public IEnumerable<EnemyMaster> Enemys { get; private set; }

        public IEnumerable<TrapMaster> Traps { get; private set; }

        public IEnumerable<TipsMaster> Tipss { get; private set; }

        public IEnumerable<HelpMaster> Helps { get; private set; }

        public IEnumerable<DungeonMaster> Dungeons { get; private set; }

        public IEnumerable<CharacterMaster> Characters { get; private set; }

        public IEnumerable<ExpeditionMaster> Expeditions { get; private set; }

        public IEnumerable<LanguageMaster> Languages { get; private set; }

        public IEnumerable<ProductMaster> Products { get; private set; }

        public IEnumerable<PlayerExpMaster> PlayerExps { get; private set; }

        public IEnumerable<EnemyDropItemMaster> EnemyDropItems { get; private set; }

        public IEnumerable<AliasMaster> Aliass { get; private set; }

        public IEnumerable<FloorMaster> Floors { get; private set; }

        public IEnumerable<FloorSettingMaster> FloorSettings { get; private set; }

        public IEnumerable<FixedFloorMaster> FixedFloors { get; private set; }

        public IEnumerable<FloorEnemyMaster> FloorEnemys { get; private set; }

        public IEnumerable<FloorItemMaster> FloorItems { get; private set; }

        public IEnumerable<FloorTrapMaster> FloorTraps { get; private set; }

        public IEnumerable<GalleryMaster> Gallerys { get; private set; }

        public IEnumerable<ShopMaster> Shops { get; private set; }

        public IEnumerable<GiftMaster> Gifts { get; private set; }

        public IEnumerable<DungeonRewardMaster> DungeonRewards { get; private set; }

        public IEnumerable<BonusAbilityMaster> BonusAbilitys { get; private set; }

        public IEnumerable<TermDefinitionMaster> Terms { get; private set; }

        /// <summary>
        /// The setting objects may also be missing from the file; Join gives each a new default
        /// instance and then resolves its id references.
        /// </summary>
        public GameSettingMasterDungeon DungeonSettingMaster { get; private set; }

        public GameSettingMasterExpedition ExpeditionSettingMaster { get; private set; }

        public GameSettingMasterShop ShopSettingMaster { get; private set; }

        public GameSettingMasterDrama DramaSettingMaster { get; private set; }

        public HomeSettingMaster HomeSettingMaster { get; private set; }

        public GallerySettingMaster GallerySettingMaster { get; private set; }

        public DungeonShopSettingMaster DungeonShopSettingMaster { get; private set; }

        public OptionMenuSettingMaster OptionMenuSettingMaster { get; private set; }

        /// <summary>
        /// Built by Join from Dungeons; GetDungeon reads through this table with the id turned into
        /// an Identity.
        /// </summary>
        [JsonIgnore]
        public MasterTable<DungeonMaster> Dungeon { get; private set; }

        [JsonIgnore]
        public MasterTable<GalleryMaster> Gallery { get; private set; }

        /// <summary>
        /// Id lookups built by Join. They are null until Join runs, so the Get methods work only on
        /// a repository returned by LoadAsync.
        /// </summary>
        Dictionary<int, ItemMaster> _items;
        Dictionary<int, EnemyMaster> _enemys;
        Dictionary<int, TrapMaster> _traps;
        Dictionary<int, TipsMaster> _tipss;
        Dictionary<int, HelpMaster> _helps;
        Dictionary<int, CharacterMaster> _characters;
        Dictionary<int, ExpeditionMaster> _expeditions;
        Dictionary<int, ShopMaster> _shops;
        Dictionary<int, FloorMaster> _floors;
        Dictionary<int, FloorSettingMaster> _floorSettings;
        Dictionary<int, ProductMaster> _products;
        Dictionary<int, GiftMaster> _gifts;
        /// <summary>
        /// Keyed by each term's Key with the default case-sensitive string comparison; a later term
        /// with the same key replaces an earlier one.
        /// </summary>
        Dictionary<string, TermDefinitionMaster> _terms;

        /// <summary>
        /// Reads the data files through the provider (a language folder before the base folder)
        /// and joins the tables. Fails when a file is missing or a row refers to a row that does
        /// not exist.
        /// </summary>
        public static async Task<MasterRepository> LoadAsync(RawDataResourceProvider provider, ISerializerFactory serializer, CancellationToken ct)
        {
            // The main file fills this object's tables; LoadTextAsync throws before parsing when
            // the file is missing.
            var masters = serializer.DeserializeFromString<MasterRepository>(await LoadTextAsync(provider, MastersPath));
            // Cancellation is checked only between the steps; an await already under way is not
            // cut short here.
            ct.ThrowIfCancellationRequested();
            // The terms sit in their own file and are read as a bare array.
            masters.Terms = serializer.DeserializeFromString<TermDefinitionMaster[]>(await LoadTextAsync(provider, TermsPath));
            ct.ThrowIfCancellationRequested();
            // Dramas are optional: a null task or null text hands null to ReadDramas, which then
            // leaves Dramas as its empty default.
            var dramasTask = provider.LoadAsync<string>(DramasPath);
            masters.ReadDramas(dramasTask == null ? null : await dramasTask, serializer);
            // Join runs only after every table has been set, since it resolves references across
            // tables.
            masters.Join();
            // A failing Join throws before this assignment, so a half-joined repository is never
            // published.
            TermDefinition.Terms.Masters = masters;
            return masters;
        }

        static async Task<string> LoadTextAsync(IResourceProvider provider, string path)
        {
            // A provider may give a null task or a null result; both count as a missing file.
            var task = provider.LoadAsync<string>(path);
            var text = task == null ? null : await task;
            if (text == null)
            {
                throw new InvalidOperationException("The master data file '" + path + "' is missing.");
            }
            return text;
        }

        /// <summary>
        /// Reads the drama table from its data file (null when the data has none).
        /// </summary>
        partial void ReadDramas(string json, ISerializerFactory serializer);

        /// <summary>
        /// The last row wins on a duplicate id: rows A with id 5 and then B with id 5 leave B in
        /// the map.
        /// </summary>
        static Dictionary<int, T> ById<T>(IEnumerable<T> rows, Func<T, int> getId)
        {
            var map = new Dictionary<int, T>();
            foreach (var row in rows)
            {
                map[getId(row)] = row;
            }
            return map;
        }

        /// <summary>
        /// Used inside Join where a reference must exist; for example, a missing item 42 gives
        /// "ItemMaster 42 is referred to but missing."
        /// </summary>
        static T Find<T>(Dictionary<int, T> map, int id, string table) where T : class
        {
            T row;
            if (!map.TryGetValue(id, out row))
            {
                throw new InvalidOperationException(string.Format("{0} {1} is referred to but missing.", table, id));
            }
            return row;
        }

        /// <summary>
        /// Null and 0 both mean no reference and give null without a lookup; any other id must
        /// exist or Find throws.
        /// </summary>
        static T FindOrNull<T>(Dictionary<int, T> map, int? id, string table) where T : class
        {
            return id.HasValue && id.Value != 0 ? Find(map, id.Value, table) : null;
        }

        void Join()
        {
            // Null tables become empty arrays first, so the map building and join loops below can
            // enumerate every table.
            Items = Items ?? new ItemMaster[0];
            Enemys = Enemys ?? new EnemyMaster[0];
            Traps = Traps ?? new TrapMaster[0];
            Tipss = Tipss ?? new TipsMaster[0];
            Helps = Helps ?? new HelpMaster[0];
            Dungeons = Dungeons ?? new DungeonMaster[0];
            Characters = Characters ?? new CharacterMaster[0];
            Expeditions = Expeditions ?? new ExpeditionMaster[0];
            Languages = Languages ?? new LanguageMaster[0];
            Products = Products ?? new ProductMaster[0];
            PlayerExps = PlayerExps ?? new PlayerExpMaster[0];
            EnemyDropItems = EnemyDropItems ?? new EnemyDropItemMaster[0];
            Aliass = Aliass ?? new AliasMaster[0];
            Floors = Floors ?? new FloorMaster[0];
            FloorSettings = FloorSettings ?? new FloorSettingMaster[0];
            FixedFloors = FixedFloors ?? new FixedFloorMaster[0];
            FloorEnemys = FloorEnemys ?? new FloorEnemyMaster[0];
            FloorItems = FloorItems ?? new FloorItemMaster[0];
            FloorTraps = FloorTraps ?? new FloorTrapMaster[0];
            Gallerys = Gallerys ?? new GalleryMaster[0];
            Shops = Shops ?? new ShopMaster[0];
            Gifts = Gifts ?? new GiftMaster[0];
            DungeonRewards = DungeonRewards ?? new DungeonRewardMaster[0];
            BonusAbilitys = BonusAbilitys ?? new BonusAbilityMaster[0];
            Terms = Terms ?? new TermDefinitionMaster[0];

            // All the maps are built before any reference is resolved, because the joins below
            // look rows up across tables.
            _items = ById(Items, x => x.Id);
            _enemys = ById(Enemys, x => x.Id);
            _traps = ById(Traps, x => x.Id);
            _tipss = ById(Tipss, x => x.Id);
            _helps = ById(Helps, x => x.Id);
            _characters = ById(Characters, x => x.Id);
            _expeditions = ById(Expeditions, x => x.Id);
            _shops = ById(Shops, x => x.Id);
            _floors = ById(Floors, x => x.Id);
            _floorSettings = ById(FloorSettings, x => x.Id);
            _products = ById(Products, x => x.Id);
            _gifts = ById(Gifts, x => x.Id);
            // Dungeons and fixed floors get local maps here, used only to resolve references
            // during this join.
            var dungeons = ById(Dungeons, x => x.Id);
            var fixedFloors = ById(FixedFloors, x => x.Id);
            _terms = new Dictionary<string, TermDefinitionMaster>();
            foreach (var term in Terms)
            {
                _terms[term.Key] = term;
            }

            Dungeon = new MasterTable<DungeonMaster>(Dungeons, x => x.Id);
            Gallery = new MasterTable<GalleryMaster>(Gallerys, x => x.Id);

            // Both list helpers treat a null list as empty, so a product or gift without items
            // joins nothing.
            Action<IEnumerable<RewardItem>> joinRewards = rewards =>
            {
                foreach (var reward in rewards ?? Enumerable.Empty<RewardItem>())
                {
                    reward.ItemMaster = Find(_items, reward.ItemMasterId, "ItemMaster");
                }
            };
            Action<IEnumerable<ItemLotteryItem>> joinLottery = rewards =>
            {
                foreach (var reward in rewards ?? Enumerable.Empty<ItemLotteryItem>())
                {
                    reward.ItemMaster = Find(_items, reward.ItemMasterId, "ItemMaster");
                }
            };
            // Each unlock kind is found by a type test, so a null condition, or one of a kind not
            // listed here, is left untouched.
            Action<UnlockCondition> joinUnlock = condition =>
            {
                var paid = condition as UnlockConditionPaid;
                if (paid != null) paid.ProductMaster = Find(_products, paid.ProductMasterId, "ProductMaster");
                var dungeon = condition as UnlockConditionDungeon;
                if (dungeon != null) dungeon.DungeonMaster = Find(dungeons, dungeon.DungeonMasterId, "DungeonMaster");
                var expedition = condition as UnlockConditionExpedition;
                if (expedition != null) expedition.ExpeditionMaster = Find(_expeditions, expedition.ExpeditionMasterId, "ExpeditionMaster");
            };

            foreach (var product in Products) joinRewards(product.Items);
            foreach (var gift in Gifts) joinRewards(gift.Items);
            // Every dungeon reward must name an existing gift.
            foreach (var gift in DungeonRewards) gift.GiftMaster = Find(_gifts, gift.GiftMasterId, "GiftMaster");
            foreach (var enemy in Enemys)
            {
                if (enemy.DropCrystal != null) enemy.DropCrystal.ItemMaster = Find(_items, enemy.DropCrystal.ItemMasterId, "ItemMaster");
            }
            foreach (var help in Helps) help.TipsMaster = FindOrNull(_tipss, help.TipsMasterId, "TipsMaster");
            foreach (var dungeon in Dungeons)
            {
                // DungeonMaster.LotteryAbility calls DrawBonusAbility through this reference.
                dungeon.Repository = this;
                dungeon.NewAdditionHelpMaster = FindOrNull(_helps, dungeon.NewAdditionHelpId, "HelpMaster");
                if (dungeon.TimeAttackInfo != null) dungeon.TimeAttackInfo.GiftMaster = Find(_gifts, dungeon.TimeAttackInfo.GiftMasterId, "GiftMaster");
                // A missing achievement map becomes an empty one, so readers never meet null.
                if (dungeon.Achievement == null) dungeon.Achievement = new Dictionary<DungeonAchievementType, bool>();
            }
            foreach (var character in Characters) joinUnlock(character.UnlockCondition);
            foreach (var expedition in Expeditions)
            {
                joinLottery(expedition.Rewards);
                // The once-only lottery table is optional; when present, each of its item ids must
                // exist.
                if (expedition.JustOnceItemLotteryTable != null) joinLottery(expedition.JustOnceItemLotteryTable.Rewards);
                joinUnlock(expedition.UnlockCondition);
            }
            foreach (var setting in FloorSettings)
            {
                setting.FixedFloorMaster = FindOrNull(fixedFloors, setting.FixedFloorId, "FixedFloorMaster");
                // A setting without ItemMasterIds keeps ItemMaster null; each listed id must
                // exist.
                if (setting.ItemMasterIds != null) setting.ItemMaster = setting.ItemMasterIds.Select(id => Find(_items, id, "ItemMaster")).ToArray();
            }
            foreach (var floorItem in FloorItems) floorItem.ItemMaster = Find(_items, floorItem.ItemId, "ItemMaster");
            foreach (var gallery in Gallerys.OfType<GalleryMasterEnemy>())
            {
                // Each enemy id of an enemy gallery entry must exist; the joined list keeps the
                // order of the ids.
                gallery.EnemyMaster = gallery.EnemyMasterIds.Select(id => Find(_enemys, id, "EnemyMaster")).ToArray();
            }
            foreach (var shop in Shops)
            {
                var gold = shop as ShopMasterGold;
                // The single item of a gold shop row is wrapped in an array so the reward helper
                // can join it.
                if (gold != null) joinRewards(new[] { gold.Item });
                var medal = shop as ShopMasterMedal;
                if (medal != null) medal.ProductMaster = Find(_products, medal.ProductMasterId, "ProductMaster");
                var charge = shop as ShopMasterCharge;
                // For a charge shop row, the product nested inside the row is the one joined.
                if (charge != null) charge.Product.ProductMaster = Find(_products, charge.Product.ProductMasterId, "ProductMaster");
            }

            // A default instance has its ids null or 0, so FindOrNull leaves its references null
            // rather than failing.
            DungeonSettingMaster = DungeonSettingMaster ?? new GameSettingMasterDungeon();
            DungeonSettingMaster.BreadItemMaster = FindOrNull(_items, DungeonSettingMaster.BreadItemMasterId, "ItemMaster");
            DungeonSettingMaster.RottenFoodItemMaster = FindOrNull(_items, DungeonSettingMaster.RottenFoodItemMasterId, "ItemMaster");
            DungeonSettingMaster.BoostProductMaster = FindOrNull(_products, DungeonSettingMaster.BoostProductMasterId, "ProductMaster");
            DungeonSettingMaster.SalvageProductMaster = FindOrNull(_products, DungeonSettingMaster.SalvageProductMasterId, "ProductMaster");
            ExpeditionSettingMaster = ExpeditionSettingMaster ?? new GameSettingMasterExpedition();
            foreach (var ticket in ExpeditionSettingMaster.ExpeditionTicketMasters ?? Enumerable.Empty<ExpeditionTicketMaster>())
            {
                ticket.ProductMaster = Find(_products, ticket.ProductMasterId, "ProductMaster");
            }
            ShopSettingMaster = ShopSettingMaster ?? new GameSettingMasterShop();
            DramaSettingMaster = DramaSettingMaster ?? new GameSettingMasterDrama();
            HomeSettingMaster = HomeSettingMaster ?? new HomeSettingMaster();
            HomeSettingMaster.HideAdBannerProductMaster = FindOrNull(_products, HomeSettingMaster.HideAdBannerProductMasterId, "ProductMaster");
            HomeSettingMaster.ExtendStorehouseCapacityProductMaster = FindOrNull(_products, HomeSettingMaster.ExtendStorehouseCapacityProductMasterId, "ProductMaster");
            // A missing id list gives an empty array, but every id that is listed must exist.
            HomeSettingMaster.OneTimeGiftMasters = (HomeSettingMaster.OneTimeGiftMasterIds ?? new int[0]).Select(id => Find(_gifts, id, "GiftMaster")).ToArray();
            HomeSettingMaster.DailyGiftMaster = FindOrNull(_gifts, HomeSettingMaster.DailyGiftMasterId, "GiftMaster");
            GallerySettingMaster = GallerySettingMaster ?? new GallerySettingMaster();
            // Gallery and ranch rewards are joined in one pass; either list may be missing.
            foreach (var reward in (GallerySettingMaster.GalleryRewards ?? Enumerable.Empty<GalleryReward>()).Concat(GallerySettingMaster.RanchRewards ?? Enumerable.Empty<GalleryReward>()))
            {
                reward.GiftMaster = Find(_gifts, reward.GiftMasterId, "GiftMaster");
            }
            DungeonShopSettingMaster = DungeonShopSettingMaster ?? new DungeonShopSettingMaster();
            foreach (var shop in DungeonShopSettingMaster.DungeonShopMasters ?? Enumerable.Empty<ShopMasterMedal>())
            {
                shop.ProductMaster = Find(_products, shop.ProductMasterId, "ProductMaster");
            }
            OptionMenuSettingMaster = OptionMenuSettingMaster ?? new OptionMenuSettingMaster();
        }

        /// <summary>
        /// Unlike Find, an unknown id gives null rather than an exception.
        /// </summary>
        static T Get<T>(Dictionary<int, T> map, int id) where T : class
        {
            T row;
            return map.TryGetValue(id, out row) ? row : null;
        }

        public ItemMaster GetItem(int id) { return Get(_items, id); }

        public EnemyMaster GetEnemy(int id) { return Get(_enemys, id); }

        public TrapMaster GetTrap(int id) { return Get(_traps, id); }

        public TipsMaster GetTips(int id) { return Get(_tipss, id); }

        public HelpMaster GetHelp(int id) { return Get(_helps, id); }

        /// <summary>
        /// Dungeons are looked up through the keyed table, using the id's invariant string form as
        /// the key.
        /// </summary>
        public DungeonMaster GetDungeon(int id) { return Dungeon.GetItem(id.ToIdentity()); }

        public CharacterMaster GetCharacter(int id) { return Get(_characters, id); }

        public ExpeditionMaster GetExpedition(int id) { return Get(_expeditions, id); }

        public ShopMaster GetShop(int id) { return Get(_shops, id); }

        public FloorMaster GetFloor(int id) { return Get(_floors, id); }

        public FloorSettingMaster GetFloorSetting(int id) { return Get(_floorSettings, id); }

        public ProductMaster GetProduct(int id) { return Get(_products, id); }

        public GiftMaster GetGift(int id) { return Get(_gifts, id); }

        /// <summary>
        /// The term of a key such as "Common.Close", or null when the data has none.
        /// </summary>
        public TermDefinitionMaster GetTermDefinition(Identity key)
        {
            TermDefinitionMaster term;
            // The null check is needed because Dictionary.TryGetValue throws on a null key.
            return key.Key != null && _terms.TryGetValue(key.Key, out term) ? term : null;
        }

        /// <summary>
        /// Draws again the bonus ability of an item at a rank; the new ability differs from the
        /// current one when another candidate exists.
        /// </summary>
        public BonusAbility RedrawAbility(int rank, Ability current, ItemMaster itemMaster, RandomBase random)
        {
            // When the category has no candidates, the current ability is kept; the rank stays as
            // passed in.
            var ability = DrawBonusAbility(rank, itemMaster, current, random) ?? current;
            return new BonusAbility(rank, ability);
        }

        internal Ability DrawBonusAbility(int rank, ItemMaster itemMaster, Ability exclude, RandomBase random)
        {
            // Only rows for the item's category with a positive weight are kept, so a zero-weight
            // row is never drawn.
            var candidates = BonusAbilitys
                .Where(x => x.ItemCategory == itemMaster.Type && x.Probability > 0)
                .ToArray();
            // With no candidates, LotteryAbility gives the item no bonus ability and RedrawAbility
            // keeps the current one.
            if (!candidates.Any())
            {
                return null;
            }
            // The highest rank the table has up to the asked one.
            var usableRank = candidates.Where(x => x.Rank <= rank).Select(x => x.Rank).DefaultIfEmpty(candidates.Min(x => x.Rank)).Max();
            // When no rank is at or below the asked one, the lowest rank is used instead: with
            // ranks 1, 3 and 5 in the table, asking for 4 gives 3, asking for 7 gives 5, and
            // asking for 0 gives 1.
            var ranked = candidates.Where(x => x.Rank == usableRank).ToArray();
            // The current ability is dropped only when another one remains at that rank; if every
            // row has the current ability, the same ability can be drawn again.
            if (exclude != null && ranked.Any(x => x.AbilityId != exclude.Id))
            {
                ranked = ranked.Where(x => x.AbilityId != exclude.Id).ToArray();
            }
            // Choose receives a list that is never empty, since the rank is taken from the
            // candidates and the exclusion keeps at least one row.
            var pick = ProbabilityTable.Choose(ranked, random);
            // A new Ability is built each time, so changing the returned Value does not alter the
            // master row.
            return new Ability(pick.AbilityId, pick.Value);
        }
    }

    /// <summary>
    /// The gift for reaching a floor of a dungeon (for one character, or for any when
    /// CharacterMasterId is null).
    /// </summary>
    public class DungeonRewardMaster
    {
        public int DungeonMasterId { get; private set; }

        public int FloorNumber { get; private set; }

        /// <summary>
        /// Null means the reward applies whichever character enters.
        /// </summary>
        public int? CharacterMasterId { get; private set; }

        public int GiftMasterId { get; private set; }

        /// <summary>
        /// Set by Join from GiftMasterId; a gift id with no row makes the load fail.
        /// </summary>
        public GiftMaster GiftMaster { get; internal set; }
    }
}
