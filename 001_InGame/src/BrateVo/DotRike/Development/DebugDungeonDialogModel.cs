/*
 * Packages a snapshot of the running dungeon with build and device details into JSON for
 * debugging. The constructor stores the game model, the main system and the dungeon.
 * CreateDebugDungeonInterruptionDataJson pairs the main system's interruption data with a
 * DebugInfo and serializes the pair.
 */
using GeneratedCommon.Data;
using GeneratedCommon.Serialization.Json;
using InGame;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BrateVo.DotRike.Development
{
    public class DebugDungeonDialogModel : BindableBase
    {
        private GameModel _game;
        public MainSystem MainSystem { get; private set; }
        public Dungeon Dungeon { get; private set; }

        public DebugDungeonDialogModel(GameModel game, MainSystem sys, Dungeon dungeon)
        {
            _game = game;
            MainSystem = sys;
            Dungeon = dungeon;
        }

        /// <summary>
        /// Collects app version, build number, device model, OS and the game's master version; a
        /// null game passed to the constructor fails here.
        /// </summary>
        private DebugInfo CreateDebugInfo()
        {
            return new DebugInfo(
                Application.version,
                BuildNumber.GetBuildNumber(),
                SystemInfo.deviceModel,
                SystemInfo.operatingSystem,
                _game.MasterVersion);
        }

        public string CreateDebugDungeonInterruptionDataJson()
        {
            var data = MainSystem.ToInterruptionData();
            return new DebugDungeonInterruptionData(
                CreateDebugInfo(),
                data).ToJson();
        }
    }
}
