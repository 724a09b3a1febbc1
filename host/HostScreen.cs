using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrateVo.DotRike.Pages;
using UnityEngine;
using UnityEngine.UI;

namespace DotRike.Host
{
    /// <summary>
    /// What the player sees and touches: the page shown and the dialogs over it.
    /// </summary>
    public static class HostScreen
    {
        /// <summary>
        /// Drags the slider of that name to the value, as a touch on it does.
        /// </summary>
        public static bool Slide(MainScene scene, string name, float value)
        {
            var slider = Shown(scene).Select(x => x.GetComponent<Slider>()).FirstOrDefault(x => x != null && x.name == name);
            if (slider == null || !slider.IsInteractable())
            {
                return false;
            }
            slider.value = value;
            return true;
        }

        /// <summary>
        /// Taps the object; "NAME#N" taps the N-th active object of that name in the order the
        /// screen lists them (as a touch on one row of a list picks that row).
        /// </summary>
        public static bool Tap(MainScene scene, string name)
        {
            var hash = name.LastIndexOf('#');
            if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out var n))
            {
                var target = Engine.FindForTap(name);
                return target != null && Tap(target.transform);
            }
            var matches = Shown(scene).FindAll(x => x.name == name.Substring(0, hash));
            if (n < 1 || n > matches.Count)
            {
                return false;
            }
            return Tap(matches[n - 1]);
        }

        /// <summary>
        /// Taps that very object, even where others share its name. While a dialog is open, its
        /// blocker (the background under the lower panel) takes the touches meant for what lies
        /// under the dialogs.
        /// </summary>
        public static bool Tap(Transform target)
        {
            var scene = target.GetComponentInParent<MainScene>();
            if (scene != null && !target.IsChildOf(scene.UpperPanel) && scene.LowerPanel.GetComponentInChildren<Graphic>() != null)
            {
                return false;
            }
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
        /// button, a toggle, a slider or an input field; a name shown more than once gets "#N".
        /// </summary>
        public static string Describe(MainScene scene)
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
            var labels = new HashSet<Transform>();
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
                if (labels.Contains(t))
                {
                    continue;
                }
                var info = Describe(t, labels);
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

        /// <summary>
        /// The object's text and controls; a button shows its label (its first text below it),
        /// which is then not listed on its own.
        /// </summary>
        static string Describe(Transform t, HashSet<Transform> labels)
        {
            var info = new StringBuilder();
            var text = t.GetComponent<Text>();
            var button = t.GetComponent<Button>();
            if (text == null && button != null)
            {
                text = t.GetComponentsInChildren<Text>().FirstOrDefault(x => x.GetComponent<Button>() == null);
                if (text != null)
                {
                    labels.Add(text.transform);
                }
            }
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                info.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }
            if (button != null && button.enabled)
            {
                info.Append(button.IsInteractable() ? " [button]" : " [button, not interactable]");
            }
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled)
            {
                info.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            }
            var slider = t.GetComponent<Slider>();
            if (slider != null && slider.enabled)
            {
                info.Append(" [slider ").Append(slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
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
