using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages.Dungeon;
using InGame;
using UnityEngine;
using DotRike.Tests.GameTests;
using Xunit;
using Loc = BrateVo.DotRike.Vector2<int>;
using Assert = Xunit.Assert;

namespace DotRike.Tests.InGameTests
{
    /// <summary>
    /// A run of the shipped "Whispering Forest" with the first character, started on the dungeon page's
    /// MainSystem as DungeonPage starts it, on a fixed seed; the player is steered with the engine's keys.
    /// </summary>
    internal sealed class DungeonRun : IDisposable
    {
        public const int DungeonId = 2;
        public const int CharacterId = 1;

        /// <summary>The keys that step the player each way.</summary>
        public static readonly Dictionary<Dir, KeyCode> Keys = new Dictionary<Dir, KeyCode>
        {
            { Dir.North, KeyCode.Keypad8 }, { Dir.NorthEast, KeyCode.Keypad9 }, { Dir.East, KeyCode.Keypad6 },
            { Dir.SouthEast, KeyCode.Keypad3 }, { Dir.South, KeyCode.Keypad2 }, { Dir.SouthWest, KeyCode.Keypad1 },
            { Dir.West, KeyCode.Keypad4 }, { Dir.NorthWest, KeyCode.Keypad7 },
        };

        readonly GameTestWorld _world = new GameTestWorld();

        public GameModel Game { get; }
        public DungeonPageModel Model { get; }
        public MainSystem Sys { get; private set; }
        public InterruptionManager Interruption { get; }
        public DungeonResultManager Results { get; }
        public Task Running { get; private set; }

        public DungeonRun(int seed)
        {
            Game = _world.StartGame();
            // Without the page its dialogs are not here: the dungeon's floor rewards count as given, and it plays
            // no help when cleared.
            foreach (var reward in Game.Masters.DungeonRewards)
            {
                Game.DungeonModel.OpenDungeonReward(reward.GiftMasterId);
            }
            typeof(DungeonMaster).GetProperty(nameof(DungeonMaster.DungeonClearedHelpId)).SetValue(Game.Masters.GetDungeon(DungeonId), null);
            Model = new DungeonPageModel(new DungeonGroupModel(Game, DungeonId, CharacterId));
            var dungeonModel = Game.DungeonModel;
            Interruption = new InterruptionManager(dungeonModel.DungeonInterruptionStorage, dungeonModel.DungeonReplayInterruptionStorage);
            Results = new DungeonResultManager(dungeonModel.DungeonResultStorage, Game.Masters);

            Sys = NewMainSystem();
            UnityEngine.Random.InitState(seed);
            Running = Sys.StartDungeonAsync(Model, Interruption, new ReplayManager(), Results, CancellationToken.None);
            // The floor's fade-in runs before the first turn.
            Engine.Frames(240);
            Idle();
        }

        /// <summary>The MainSystem the dungeon page's prefab carries.</summary>
        MainSystem NewMainSystem()
        {
            return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("MainSystem")).GetComponent<MainSystem>();
        }

        public Task StartReplay(ReplayManager replay)
        {
            Sys = NewMainSystem();
            return Sys.ReplayDungeonAsync(Model, Interruption, replay, CancellationToken.None);
        }

        /// <summary>Lets the frames run until the turn's animations are over.</summary>
        public void Idle()
        {
            Engine.Frames(60);
            if (Running.IsFaulted)
            {
                Running.GetAwaiter().GetResult();
            }
        }

        public void Press(Dir dir)
        {
            Engine.PressKey(Keys[dir]);
            Idle();
        }

        public IEnumerable<Loc> Cells()
        {
            for (var row = 0; row < Sys.Floor.Rows; row++)
            {
                for (var col = 0; col < Sys.Floor.Cols; col++)
                {
                    yield return new Loc(row, col);
                }
            }
        }

        /// <summary>
        /// The first step of a shortest walk on the floor to the cell, or null when there is none.
        /// </summary>
        public static Dir? StepToward(Floor floor, Loc from, Loc target)
        {
            var next = new Dictionary<Loc, Loc> { { target, target } };
            var open = new Queue<Loc>();
            open.Enqueue(target);
            while (open.Count > 0)
            {
                var cell = open.Dequeue();
                foreach (var dir in Dirs.All)
                {
                    var neighbor = cell.Forward(dir);
                    if (next.ContainsKey(neighbor) || !floor.InFloor(neighbor) || !floor.CanAdvance(neighbor, cell, false))
                    {
                        continue;
                    }
                    next[neighbor] = cell;
                    open.Enqueue(neighbor);
                }
            }
            return next.TryGetValue(from, out var step) ? from.Toward(step) : (Dir?)null;
        }

        /// <summary>
        /// Walks to the cell, fighting what stands in the way, until the player stands there or the floor changes.
        /// </summary>
        public void WalkTo(Loc target)
        {
            var floorNumber = Sys.FloorNumber;
            for (var i = 0; i < 200 && Sys.Player.Loc != target && Sys.FloorNumber == floorNumber && !Running.IsCompleted; i++)
            {
                var dir = StepToward(Sys.Floor, Sys.Player.Loc, target);
                Assert.True(dir.HasValue, "no walk to " + target);
                Press(dir.Value);
            }
        }

        public void Dispose()
        {
            Engine.Reset();
            _world.Dispose();
        }
    }
}
