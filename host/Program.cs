using System;
using System.Globalization;
using BrateVo.DotRike.Pages;
using UnityEngine;

namespace DotRike.Host
{
    /// <summary>
    /// Does the Unity player's part and no more: loads the scene, runs the frames, and turns the
    /// typed lines of standard input into touches and keys. After each line it runs frames until
    /// the screen has stayed the same for a second of game time (or a minute has gone by).
    ///   tap NAME[#N]      touch the active object of that name (or Parent/Child path; #N: the N-th shown)
    ///   key KEYCODE...    press keys together for one frame (UnityEngine.KeyCode names, e.g. UpArrow)
    ///   text NAME VALUE   type VALUE into the input field NAME
    ///   slide NAME VALUE  drag the slider NAME to VALUE (e.g. 0.5)
    ///   screen            print the page and the dialogs: objects with texts and buttons
    ///   map               print the dungeon floor as the minimap shows it
    ///   frames N          run N frames
    ///   quit              quit the application
    /// </summary>
    public static class Program
    {
        const int StableFrames = 60;
        const int MaxFrames = 3600;

        static MainScene _scene;

        public static int Main(string[] args)
        {
            Engine.Reset();
            _scene = HostScene.Load();
            RunUntilIdle();

            string line;
            while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                Console.Out.WriteLine("> " + line);
                if (!Run(line))
                {
                    break;
                }
                RunUntilIdle();
            }

            Application.Quit();
            Engine.Frame();
            return 0;
        }

        /// <summary>
        /// Runs one typed line; false for quit.
        /// </summary>
        static bool Run(string line)
        {
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var command = parts[0];
            var argument = parts.Length > 1 ? parts[1] : null;
            switch (command)
            {
                case "tap" when argument != null:
                    if (!HostScreen.Tap(_scene, line.Substring(4).Trim()))
                    {
                        Console.Out.WriteLine("nothing to tap: " + line.Substring(4).Trim());
                    }
                    return true;
                case "key" when argument != null:
                    foreach (var name in line.Substring(4).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (Enum.TryParse<KeyCode>(name, true, out var key))
                        {
                            Engine.PressKey(key);
                        }
                        else
                        {
                            Console.Out.WriteLine("no such key: " + name);
                        }
                    }
                    return true;
                case "text" when parts.Length == 3:
                    if (!Engine.EnterText(argument, parts[2]))
                    {
                        Console.Out.WriteLine("no input field: " + argument);
                    }
                    return true;
                case "screen":
                    Console.Out.Write(HostScreen.Describe(_scene));
                    return true;
                case "map":
                    Console.Out.Write(HostMap.Describe());
                    return true;
                case "slide" when parts.Length == 3 && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var value):
                    if (!HostScreen.Slide(_scene, argument, value))
                    {
                        Console.Out.WriteLine("no slider: " + argument);
                    }
                    return true;
                case "frames" when int.TryParse(argument, out var n):
                    Engine.Frames(n);
                    return true;
                case "quit":
                    return false;
                default:
                    Console.Out.WriteLine("unknown command: " + line);
                    return true;
            }
        }

        static void RunUntilIdle()
        {
            string last = null;
            var stable = 0;
            Engine.RunUntil(() =>
            {
                var now = Engine.Dump();
                stable = now == last ? stable + 1 : 0;
                last = now;
                return stable >= StableFrames || Engine.QuitRequested;
            }, MaxFrames);
        }
    }
}
