using System;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using DotRike.Host;
using DotRike.Tests.InGameTests;
using DotRike.Tests.Start;
using InGame;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using Loc = BrateVo.DotRike.Vector2<int>;

namespace DotRike.Tests.Dungeon
{
    /// <summary>
    /// The program as the host runs it, taken by the player from home into a dungeon, with the
    /// player's keys.
    /// </summary>
    public sealed class DungeonWorld : IDisposable
    {
        public StartWorld World { get; }

        public DungeonWorld(string saveJson = "{\"IsTutorialCleared\":true,\"IsOpeningRead\":true}")
        {
            World = new StartWorld().Returning(saveJson).Boot();
        }

        /// <summary>
        /// The dungeon of the dungeon page shown.
        /// </summary>
        public MainSystem System => (World.Scene.GroupNavigator.CurrentPage as DungeonPage)?.GetComponentInChildren<MainSystem>(true);

        /// <summary>
        /// Whether the dungeon page plays a recording back in which the player stands at the start
        /// and later at the end (there turned the given way, when one is given), and then shows the record of the run.
        /// </summary>
        public bool Replays(Loc start, Loc end, Dir? facing = null)
        {
            var sawStart = false;
            var sawEnd = false;
            StartWorld.Until(() =>
            {
                var sys = System;
                sawStart |= sys != null && sys.IsReplaying && sys.Player?.Loc == start;
                sawEnd |= sawStart && sys != null && sys.IsReplaying && sys.Player?.Loc == end && (facing == null || sys.Player.Dir == facing);
                return World.Dialogs().LastOrDefault() is AdventureResultDetailReplayDialog;
            });
            return sawEnd;
        }

        /// <summary>
        /// From the title through home's dungeon list (the row of that name), its detail and the
        /// confirmation into the dungeon, until the player stands on the first floor.
        /// </summary>
        public DungeonPage EnterFromHome(string dungeonName)
        {
            World.Home();
            World.Tap("_dungeonButton");
            // The helps the list opens with (a new dungeon's) are read and closed.
            for (World.Settle(); !(World.Dialogs().Last() is DungeonSelectionDialog);)
            {
                World.TapIn(World.Dialogs().Last(), "_closeButton");
            }
            var row = World.Dialogs().Last().GetComponentsInChildren<UnityEngine.UI.Text>()
                .FirstOrDefault(x => x.text == dungeonName)?.transform;
            Assert.True(row != null, "no dungeon " + dungeonName + " in\n" + Screen);
            while (row.GetComponent<UnityEngine.UI.Button>() == null)
            {
                row = row.parent;
            }
            Assert.True(HostScreen.Tap(row));
            World.Settle();
            World.Tap("_decideButton");
            World.Settle();
            World.Tap("_okButton");
            var page = World.WaitForPage<DungeonPage>();
            Assert.True(StartWorld.Until(() => System.Player != null && System.Floor != null), "no player on a floor");
            return page;
        }

        /// <summary>
        /// Presses the key, again when the turn did not take it within half a second, until the
        /// condition holds.
        /// </summary>
        public bool Press(KeyCode key, Func<bool> done)
        {
            for (var i = 0; i < 20 && !done(); i++)
            {
                Engine.PressKey(key);
                Engine.RunUntil(done, 30);
            }
            return StartWorld.Until(done);
        }

        /// <summary>
        /// Walks cell by cell on a shortest way to the cell (around walls, attacking what stands
        /// in it, closing what opens on the way) until the player stands there or the floor is
        /// left.
        /// </summary>
        public bool WalkTo(Func<Loc> target)
        {
            var floor = System.Floor;
            for (var steps = 0; steps < 300 && System.Floor == floor && System.Player.Loc != target(); steps++)
            {
                if (World.Dialogs().Any())
                {
                    World.Settle();
                    HostScreen.Tap(World.Scene, "_closeButton");
                    World.Settle();
                    continue;
                }
                var from = System.Player.Loc;
                var dir = DungeonRun.StepToward(floor, from, target());
                Assert.True(dir.HasValue, "no way from " + from + " to " + target());
                var turn = System.FloorTurnCount;
                Engine.PressKey(DungeonRun.Keys[dir.Value]);
                Engine.RunUntil(() => System.Floor != floor || System.Player.Loc != from || System.FloorTurnCount != turn || World.Dialogs().Any(), 120);
            }
            return System.Floor != floor || System.Player.Loc == target();
        }

        /// <summary>
        /// The player falls at the end of the next turn (as the last blow would leave them).
        /// </summary>
        public void Fall()
        {
            var sys = System;
            var turn = sys.FloorTurnCount;
            sys.Player.UpdateHp(0);
            Press(KeyCode.C, () => sys.FloorTurnCount != turn || World.Dialogs().Any());
        }

        /// <summary>
        /// What the player sees, for a failing check.
        /// </summary>
        public string Screen => HostScreen.Describe(World.Scene);

        public void Dispose()
        {
            World.Dispose();
        }
    }
}
