using System;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;
using InGame;

namespace BrateVo.DotRike.Pages.Startup
{
    /// <summary>
    /// The title page's model: the files of a suspended run and of a run whose result is not
    /// settled yet, which decide where the start button leads.
    /// </summary>
    public class StartupTitlePageModel : BindableBase
    {
        public StartupGroupModel GroupModel { get; private set; }

        public DungeonModel DungeonModel { get; private set; }

        public InterruptionManager InterruptionManager { get; private set; }

        public DungeonResultManager DungeonResultManager { get; private set; }

        /// <summary>
        /// True while a suspended run is stored; read anew on each access, so it turns false once
        /// the run is deleted.
        /// </summary>
        public bool IsDungeonSuspended => InterruptionManager.Exists();

        public StartupTitlePageModel(StartupGroupModel groupModel)
        {
            GroupModel = groupModel;
            var game = groupModel.GameModel;
            DungeonModel = game.DungeonModel;
            InterruptionManager = new InterruptionManager(DungeonModel.DungeonInterruptionStorage, DungeonModel.DungeonReplayInterruptionStorage);
            DungeonResultManager = new DungeonResultManager(DungeonModel.DungeonResultStorage, game.Masters);
        }

        /// <summary>
        /// Stores a suspended run exported for a bug report (DebugDungeonInterruptionData) as this
        /// device's suspended run; gives the message to show.
        /// </summary>
        public string SaveInterruptionData(string json)
        {
            try
            {
                var data = InterruptionManager.Debug_Deserialize(json);
                InterruptionManager.Debug_Save(data.DungeonInterruptionData);
                return "The suspended run was saved.";
            }
            catch (Exception e)
            {
                return "The suspended run could not be read: " + e.Message;
            }
        }
    }
}
