using System;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Serialization;
using GeneratedCommon.Serialization.Json;
using WelneLio.Resource;
using WelneLio.Storage;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Game
{
    /// <summary>
    /// The root of the player's state: the masters of the current language, the save and the
    /// models over them. Everything is kept in the given storage (the app's persistent folder).
    /// </summary>
    public class GameModel
    {
        const string SyncResultFileName = "syncresult.json";
        const string CacheFolderName = "Cache";

        readonly IStorage _storage;
        readonly ISerializerFactory _serializer;
        readonly JsonFileStorage<SyncResult> _syncResultFile;

        public MasterRepository Masters { get; private set; }

        /// <summary>
        /// The version the master data file states.
        /// </summary>
        public string MasterVersion => Masters == null ? null : Masters.Version;

        /// <summary>
        /// The saved values that are reached directly.
        /// </summary>
        public UserRepository Repository { get; private set; }

        public DungeonModel DungeonModel { get; private set; }

        public ItemModel ItemModel { get; private set; }

        public ShopModel ShopModel { get; private set; }

        public HomeModel HomeModel { get; private set; }

        public GalleryModel GalleryModel { get; private set; }

        public OptionModel OptionModel { get; private set; }

        public CharacterModel CharacterModel { get; private set; }

        public ExpeditionModel ExpeditionModel { get; private set; }

        public ProductModel ProductModel { get; private set; }

        public ReadDramaModel ReadDramaModel { get; private set; }

        public ReadTipsModel ReadTipsModel { get; private set; }

        public BackupModel BackupModel { get; private set; }

        public ItemGuideModel ItemGuide { get; private set; }

        internal SyncResult Data { get; private set; }

        internal IStorage Storage => _storage;

        internal ISerializerFactory Serializer => _serializer;

        public GameModel(IStorage storage)
        {
            _storage = storage;
            _serializer = JsonSerializerFactory.Instance;
            _syncResultFile = new JsonFileStorage<SyncResult>(storage, SyncResultFileName, _serializer);
            Data = new SyncResult();
            Repository = new UserRepository(this);
            OptionModel = new OptionModel(this);
            ProductModel = new ProductModel(this);
            ItemModel = new ItemModel(this);
            CharacterModel = new CharacterModel(this);
            DungeonModel = new DungeonModel(this);
            ShopModel = new ShopModel(this);
            HomeModel = new HomeModel(this);
            GalleryModel = new GalleryModel(this);
            ExpeditionModel = new ExpeditionModel(this);
            ReadDramaModel = new ReadDramaModel(this);
            ReadTipsModel = new ReadTipsModel(this);
            BackupModel = new BackupModel(this);
            ItemGuide = new ItemGuideModel();
        }

        /// <summary>
        /// Loads the masters of a language; the save is joined to them by LoadSyncResult.
        /// </summary>
        public async Task LoadMastersAsync(RawDataResourceProvider provider, ISerializerFactory serializer, CancellationToken ct)
        {
            Masters = await MasterRepository.LoadAsync(provider, serializer, ct);
            Refresh();
        }

        /// <summary>
        /// Reads the save (a first play starts with an empty one). Throws when the save is
        /// damaged.
        /// </summary>
        public void LoadSyncResult()
        {
            Data = _syncResultFile.Exists() ? _syncResultFile.Read() : new SyncResult();
            Refresh();
        }

        public void DeleteSyncResult()
        {
            _syncResultFile.Delete();
            Data = new SyncResult();
            Refresh();
        }

        /// <summary>
        /// Forgets the files kept only to spare work (nothing the player owns).
        /// </summary>
        public void ClearCache()
        {
            var cache = _storage.OpenFolder(CacheFolderName);
            foreach (var name in ListFiles(cache))
            {
                cache.Delete(name);
            }
        }

        public void DebugDeleteAllStorage()
        {
            DungeonModel.DeleteAllStorage();
            OptionModel.Delete();
            ClearCache();
            DeleteSyncResult();
        }

        internal void Save()
        {
            _syncResultFile.Save(Data);
        }

        /// <summary>
        /// Whether what opens a character or an expedition is met (no condition: open); a paid one
        /// only by a confirmed purchase of its product.
        /// </summary>
        internal bool IsMet(UnlockCondition condition)
        {
            var paid = condition as UnlockConditionPaid;
            if (paid != null)
            {
                return ProductModel.IsPurchased(paid.ProductMaster);
            }
            var dungeon = condition as UnlockConditionDungeon;
            if (dungeon != null)
            {
                return DungeonModel.GetAchievedCount(dungeon.DungeonMaster.Id) >= dungeon.Count;
            }
            var expedition = condition as UnlockConditionExpedition;
            if (expedition != null)
            {
                return ExpeditionModel.GetFinishedCount(expedition.ExpeditionMaster.Id) >= expedition.Count;
            }
            return true;
        }

        /// <summary>
        /// Replaces the whole save, as a restore from backup does.
        /// </summary>
        internal void Replace(SyncResult data)
        {
            Data = data ?? new SyncResult();
            Save();
            Refresh();
        }

        void Refresh()
        {
            if (Masters == null)
            {
                return;
            }
            Repository.Refresh();
            ItemModel.Refresh();
            CharacterModel.Refresh();
            DungeonModel.Refresh();
            ShopModel.Refresh();
            HomeModel.Refresh();
            ExpeditionModel.Refresh();
        }

        static string[] ListFiles(IStorage folder)
        {
            var local = folder as LocalFolderStorage;
            if (local == null || !System.IO.Directory.Exists(local.BasePath))
            {
                return new string[0];
            }
            return Array.ConvertAll(System.IO.Directory.GetFiles(local.BasePath), System.IO.Path.GetFileName);
        }
    }

    /// <summary>
    /// Saved values reached without a model.
    /// </summary>
    public class UserRepository
    {
        readonly GameModel _game;

        public InventoryItem<ExpeditionCompleteInstantlyLog> ExpeditionCompleteInstantlyLog { get; private set; }

        internal UserRepository(GameModel game)
        {
            _game = game;
            ExpeditionCompleteInstantlyLog = new InventoryItem<ExpeditionCompleteInstantlyLog>(null);
        }

        internal void Refresh()
        {
            ExpeditionCompleteInstantlyLog.Set(_game.Data.ExpeditionCompleteInstantlyLog);
        }
    }
}
