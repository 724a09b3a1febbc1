using System;
using System.Collections.Generic;
using System.Text;
using BrateVo.DotRike.Pages;
using UnityEngine;
using UnityEngine.UI;

namespace DotRike.Host
{
    /// <summary>
    /// Does the Unity player's part and no more: loads the scene, runs the frames, and turns the
    /// typed lines of standard input into touches and keys. After each line it runs frames until
    /// the screen has stayed the same for a second of game time (or a minute has gone by).
    ///   tap NAME[#N]      touch the active object of that name (or Parent/Child path; #N: the N-th shown)
    ///   key KEYCODE       press a key for one frame (a UnityEngine.KeyCode name, e.g. UpArrow)
    ///   text NAME VALUE   type VALUE into the input field NAME
    ///   screen            print the page and the dialogs: objects with texts and buttons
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
                    if (!Tap(line.Substring(4).Trim()))
                    {
                        Console.Out.WriteLine("nothing to tap: " + line.Substring(4).Trim());
                    }
                    return true;
                case "key" when argument != null:
                    if (Enum.TryParse<KeyCode>(argument, true, out var key))
                    {
                        Engine.PressKey(key);
                    }
                    else
                    {
                        Console.Out.WriteLine("no such key: " + argument);
                    }
                    return true;
                case "text" when parts.Length == 3:
                    if (!Engine.EnterText(argument, parts[2]))
                    {
                        Console.Out.WriteLine("no input field: " + argument);
                    }
                    return true;
                case "screen":
                    Console.Out.Write(Screen(_scene));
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

        /// <summary>
        /// Taps the object; "NAME#N" taps the N-th active object of that name in the order the
        /// screen lists them (as a touch on one row of a list picks that row).
        /// </summary>
        static bool Tap(string name)
        {
            var hash = name.LastIndexOf('#');
            if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out var n))
            {
                return Engine.Tap(name);
            }
            var matches = Shown(_scene).FindAll(x => x.name == name.Substring(0, hash));
            if (n < 1 || n > matches.Count)
            {
                return false;
            }
            var target = matches[n - 1];
            var original = target.name;
            target.name = "#tap#";
            try
            {
                return Engine.Tap(target.name);
            }
            finally
            {
                target.name = original;
            }
        }

        /// <summary>
        /// The active objects of the page shown and of the dialogs open over it (each child of the
        /// upper panel), in hierarchy order.
        /// </summary>
        static List<Transform> Shown(MainScene scene)
        {
            var list = new List<Transform>();
            void Add(Transform t)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    return;
                }
                list.Add(t);
                foreach (Transform child in t)
                {
                    Add(child);
                }
            }
            var page = scene.GroupNavigator?.CurrentPage;
            if (page != null)
            {
                Add(page.transform);
            }
            foreach (Transform child in scene.UpperPanel)
            {
                Add(child);
            }
            return list;
        }

        /// <summary>
        /// The page and each dialog, then one line per object under them that has a text, a
        /// button, a toggle or an input field; a name shown more than once gets "#N".
        /// </summary>
        public static string Screen(MainScene scene)
        {
            var sb = new StringBuilder();
            var shown = Shown(scene);
            var page = scene.GroupNavigator?.CurrentPage;
            if (page == null)
            {
                sb.Append("page (none)\n");
            }
            var counts = new Dictionary<string, int>();
            foreach (var t in shown)
            {
                counts[t.name] = counts.TryGetValue(t.name, out var c) ? c + 1 : 1;
            }
            var seen = new Dictionary<string, int>();
            foreach (var t in shown)
            {
                seen[t.name] = seen.TryGetValue(t.name, out var k) ? k + 1 : 1;
                if (page != null && t == page.transform)
                {
                    sb.Append("page ").Append(page.GetType().Name).Append('\n');
                    continue;
                }
                if (t.parent == scene.UpperPanel)
                {
                    sb.Append("dialog ").Append(t.name.Replace("(Clone)", "")).Append('\n');
                    continue;
                }
                var info = Describe(t);
                if (info.Length > 0)
                {
                    sb.Append("  ").Append(t.name);
                    if (counts[t.name] > 1)
                    {
                        sb.Append('#').Append(seen[t.name]);
                    }
                    sb.Append(info).Append('\n');
                }
            }
            return sb.ToString();
        }

        static string Describe(Transform t)
        {
            var info = new StringBuilder();
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                info.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }
            var button = t.GetComponent<Button>();
            if (button != null && button.enabled)
            {
                info.Append(button.IsInteractable() ? " [button]" : " [button, not interactable]");
            }
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled)
            {
                info.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            }
            var input = t.GetComponent<InputField>();
            if (input != null && input.enabled)
            {
                info.Append(" [input \"").Append(input.text).Append("\"]");
            }
            return info.ToString();
        }
    }
}
