using System;
using System.Linq;
using BrateVo.DotRike.Pages.Dungeon;
using DotRike.Tests.Start;
using InGame;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace DotRike.Tests.Engine2Probe
{
    public class Probe
    {
        readonly ITestOutputHelper _out;
        public Probe(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Play()
        {
            using (var world = new StartWorld().Boot())
            {
                _out.WriteLine("dialogs: " + string.Join(",", world.Dialogs().Select(d => d.GetType().Name))); if (world.Dialogs().Any()) { world.Tap("_agreeButton"); world.Settle(); }
                world.Tap("_startButton"); world.Settle();
                if (world.Dialogs().Any()) world.Tap("_okButton");
                var page = world.WaitForPage<DungeonPage>();
                var sys = page.GetComponentInChildren<MainSystem>(true);
                StartWorld.Until(() => sys.Player != null && sys.Floor != null);
                _out.WriteLine($"tutorial={sys.IsTutorialDungeon} floor={sys.FloorNumber} loc={sys.Player.Loc} turn={sys.FloorTurnCount} stairs={sys.Floor.StairsLoc}");
                foreach (var k in new[] { KeyCode.Keypad6, KeyCode.Keypad2, KeyCode.Keypad4, KeyCode.Keypad8, KeyCode.Keypad6, KeyCode.Z })
                {
                    Engine.PressKey(k);
                    Engine.Frames(90);
                    _out.WriteLine($"{k}: loc={sys.Player.Loc} turn={sys.FloorTurnCount} dialogs={string.Join(",", world.Dialogs().Select(d => d.GetType().Name))}");
                }
                _out.WriteLine(Engine.Dump().Length.ToString());
                var dump = Engine.Dump();
                foreach (var line in dump.Split('\n').Where(l => l.Contains("\"")).Take(80)) _out.WriteLine(line);
            }
        }
    }
}
