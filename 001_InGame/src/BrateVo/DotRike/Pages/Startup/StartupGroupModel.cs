/*
 * Holds the game model for the startup flow and builds the models for the title page and for the
 * dungeon groups that startup can lead to.
 */
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.Game;
using TaskNavigation.Navigation;
using BrateVo.DotRike.Pages.Dungeon;

namespace BrateVo.DotRike.Pages.Startup
{
    public class StartupGroupModel
    {
        /// <summary>
        /// Each call creates a fresh page model that points back to this group.
        /// </summary>
        public StartupTitlePageModel GetStartupTitle() => new StartupTitlePageModel(this);

        public GameModel GameModel { get; private set; }

        public StartupGroupModel(GameModel gameModel)
        {
            this.GameModel = gameModel;
        }

        internal DungeonGroupModel CreateOpeningDungeonGroupModel()
        {
            // Opening and tutorial dungeon models are built here so the navigator can pass them
            // along with its "Dungeon" transition key.
            return DungeonGroupModel.CreateModelForOpening(GameModel);
        }

        internal DungeonGroupModel CreateTutorialDungeonGroupModel()
        {
            // The tutorial group uses the dungeon id returned by FindTutorialDungeonMasterId and
            // the tutorial character id from the dungeon settings master.
            return new DungeonGroupModel(GameModel, GameModel.DungeonModel.FindTutorialDungeonMasterId().Value, GameModel.Masters.DungeonSettingMaster.TutorialCharacterMasterId,
                            1, 1);
        }
    }
}
