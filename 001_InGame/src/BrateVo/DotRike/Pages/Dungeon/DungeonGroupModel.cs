/*
 * Holds the state that the dungeon pages share: a GameModel whose sub-models are read on each
 * access, the master data, and a run mode set by whichever constructor is used. Dungeon mode
 * carries the chosen dungeon, character, floor and level. Expedition and DungeonReplay carry a
 * finished result. DungeonReplayFromJson carries replay data parsed from a string. Opening is set
 * only by CreateModelForOpening. GetDungeon wraps this object in a DungeonPageModel, and
 * CreateModel passes the game and an adventure result on to a HomeGroupModel.
 */
using System;
using GeneratedCommon.Serialization;
using InGame;
using WelneLio;
using GeneratedCommon.Serialization.Json;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Home;
using UO = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class DungeonGroupModel
    {
        private GameModel _game;

        /// <summary>
        /// Each call creates a new page model, which copies the equipped and baggage items as they
        /// are when it is constructed.
        /// </summary>
        public DungeonPageModel GetDungeon()
        {
            return new DungeonPageModel(this);
        }

        public DungeonModel DungeonModel
        {
            get
            {
                return _game.DungeonModel;
            }
        }

        public ItemGuideModel ItemGuideModel
        {
            get
            {
                return _game.ItemGuide;
            }
        }

        public OptionModel OptionModel
        {
            get
            {
                return _game.OptionModel;
            }
        }

        public ReadDramaModel ReadDramaModel
        {
            get
            {
                return _game.ReadDramaModel;
            }
        }

        public ReadTipsModel ReadTipsModel
        {
            get
            {
                return _game.ReadTipsModel;
            }
        }


        public ItemModel ItemModel
        {
            get
            {
                return _game.ItemModel;
            }
        }

        public GalleryModel GalleryModel
        {
            get
            {
                return _game.GalleryModel;
            }
        }

        public MasterRepository Masters{ get; private set; }

        /// <summary>
        /// A null boost flag counts as not boosting.
        /// </summary>
        public bool IsBoosting { get { return _game.HomeModel.IsBoosting.Item ?? false; } }

        public int SelectedDungeonMasterId { get; private set; }
        public int SelectedCharacterMasterId { get; private set; }
        public int SelectedFloorNumber { get; private set; }
        public int PlayerLevel { get; private set; }

        public ExpeditionResult ExpeditionResult { get; private set; }
        public AdventureResult AdventureResult { get; private set; }
        public ExecMode Mode { get; private set; }
        public DungeonReplayData DungeonReplayData { get; private set; }

        public enum ExecMode
        {
            Dungeon,
            DungeonReplay,
            Expedition,
            Opening,
            DungeonReplayFromJson
        }

        /// <summary>
        /// ダンジョン実行モード
        /// </summary>
        public DungeonGroupModel(GameModel gameModel)
        {
            // This constructor leaves the selected ids, floor number and player level at 0. The
            // other Dungeon-mode constructor defaults floor and level to 1 instead.
            _game = gameModel;
            Mode = ExecMode.Dungeon;
            Masters = gameModel.Masters;
        }

        /// <summary>
        /// The floor and level defaults of 1 apply when callers pass only the dungeon and character
        /// ids, as CreateModelForTutorial does.
        /// </summary>
        public DungeonGroupModel(GameModel gameModel, int dungeonMasterId, int characterMasterId, int selectedFloorNumber = 1, int playerLevel = 1)
        {
            _game = gameModel;
            Mode = ExecMode.Dungeon;
            Masters = gameModel.Masters;
            SelectedDungeonMasterId = dungeonMasterId;
            SelectedCharacterMasterId = characterMasterId;
            SelectedFloorNumber = selectedFloorNumber;
            PlayerLevel = playerLevel;
        }

        /// <summary>
        /// 探検後
        /// </summary>
        public DungeonGroupModel(GameModel gameModel, ExpeditionResult expeditionResult)
        {
            _game = gameModel;
            Mode = ExecMode.Expedition;
            Masters = gameModel.Masters;
            ExpeditionResult = expeditionResult;
        }

        /// <summary>
        /// ダンジョン探索後の演出
        /// </summary>
        public DungeonGroupModel(GameModel gameModel, AdventureResult adventureResult)
        {
            _game = gameModel;
            Mode = ExecMode.DungeonReplay;
            Masters = gameModel.Masters;
            AdventureResult = adventureResult;
        }

        public DungeonGroupModel(GameModel gameModel, string json)
        {
            _game = gameModel;
            Mode = ExecMode.DungeonReplayFromJson;
            Masters = gameModel.Masters;
            // The string is parsed once here, and later reads of DungeonReplayData return this
            // object.
            DungeonReplayData = new JsonSerializerFactory().DeserializeFromString<DungeonReplayData>(json);
        }

        /// <summary>
        /// Only the dungeon and character ids change; floor number and player level keep their
        /// values.
        /// </summary>
        internal void SetSelectedIds(int dungeonMasterId, int characterMasterId)
        {
            SelectedDungeonMasterId = dungeonMasterId;
            SelectedCharacterMasterId = characterMasterId;
        }

        public HomeGroupModel CreateModel(AdventureResult adventureResult)
        {
            return new HomeGroupModel(_game, adventureResult);
        }

        /// <summary>
        /// The object initializer overrides the Dungeon mode set by the single-argument
        /// constructor. It can assign Mode because the private setter is reachable inside this
        /// class.
        /// </summary>
        public static DungeonGroupModel CreateModelForOpening(GameModel gameModel)
        {
            return new DungeonGroupModel(gameModel)
            {
                Mode = ExecMode.Opening
            };
        }

        public DungeonGroupModel CreateModelForTutorial()
        {
            // Builds a separate Dungeon-mode model for the tutorial from the dungeon model's
            // tutorial dungeon id and the tutorial character in the dungeon settings. Floor and
            // level stay at their default of 1, and this instance is left unchanged.
            return new DungeonGroupModel(
                _game,
                _game.DungeonModel.FindTutorialDungeonMasterId().Value,
                Masters.DungeonSettingMaster.TutorialCharacterMasterId) ;
        }

    }
}
