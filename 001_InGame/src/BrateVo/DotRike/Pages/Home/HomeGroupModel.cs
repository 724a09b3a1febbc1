/*
 * Gives the home screen one entry point to the shared GameModel: it exposes the game's sub-models
 * and dungeon settings master, keeps the adventure result handed in at construction, and creates
 * DungeonGroupModel instances for each way of entering a dungeon. The sub-model properties read
 * _game on every access rather than caching, so they return whatever the game model holds at that
 * moment.
 */
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Dungeon;

namespace BrateVo.DotRike.Pages.Home
{
    public class HomeGroupModel
    {
        readonly GameModel _game;
        
        /// <summary>
        /// Each call builds a new HomePageModel bound to this group; nothing here keeps or reuses
        /// the page.
        /// </summary>
        public HomePageModel GetHome() => new HomePageModel(this);
        
        public CharacterModel CharacterModel => _game.CharacterModel;
        public ItemModel ItemModel => _game.ItemModel;
        public ShopModel ShopModel => _game.ShopModel;
        public ExpeditionModel ExpeditionModel => _game.ExpeditionModel;
        public OptionModel OptionModel => _game.OptionModel;
        public DungeonModel DungeonModel => _game.DungeonModel;
        public HomeModel HomeModel => _game.HomeModel;
        public GalleryModel GalleryModel => _game.GalleryModel;
        public ReadDramaModel ReadDramaModel => _game.ReadDramaModel;
        public GameSettingMasterDungeon DungeonSettingMaster => _game.Masters.DungeonSettingMaster;
        /// <summary>
        /// Set only by the constructor; it stays null when the single-argument constructor is used.
        /// </summary>
        public AdventureResult LatestAdventureResult { get; private set; }

        /// <summary>
        /// Looks the master up by the id held in CharacterModel, so the result changes after
        /// SetLatestSelectedCharacter.
        /// </summary>
        public CharacterMaster LatestSelectedCharacterMaster
            => _game.Masters.GetCharacter(CharacterModel.LatestSelectedCharacterId);

        public void SetLatestSelectedCharacter(int characterId)
        {
            // The id is stored in the shared CharacterModel, not in this object, so other readers
            // of that model see it too.
            CharacterModel.SetLatestSelectedCharacterId(characterId);
        }

        public HomeGroupModel(GameModel gameModel)
            :this(gameModel, null)
        {
        }

        public HomeGroupModel(GameModel gameModel, AdventureResult adventureResult)
        {
            _game = gameModel;
            LatestAdventureResult = adventureResult;
        }

        /// <summary>
        /// Each overload hands the shared _game to DungeonGroupModel together with the inputs for
        /// one way into a dungeon.
        /// </summary>
        internal DungeonGroupModel CreateDungeonGroupModel(int dungeonMasterMasterId, int characterMasterId, int selectedFloorNumber, int playerLevel)
            => new DungeonGroupModel(_game, dungeonMasterMasterId, characterMasterId, selectedFloorNumber, playerLevel);

        internal DungeonGroupModel CreateDungeonGroupModel(ExpeditionResult expeditionResult)
            => new DungeonGroupModel(_game, expeditionResult);

        internal DungeonGroupModel CreateDungeonGroupModel(AdventureResult adventureResult)
            => new DungeonGroupModel(_game, adventureResult);
        
        internal DungeonGroupModel CreateDungeonGroupModel(string json)
            => new DungeonGroupModel(_game, json);
        
        /// <summary>
        /// The opening run goes through a static factory on DungeonGroupModel instead of a
        /// constructor.
        /// </summary>
        internal DungeonGroupModel CreateOpeningDungeonGroupModel()
            => DungeonGroupModel.CreateModelForOpening(_game);
    }
}
