// Stand-in for the Unity engine: UnityEngine.Input, fed by Engine.PressKey. No touches or mouse are connected here;
// a game pad is, under the name that the setting DOTRIKE_GAME_PAD gives (none when unset), its buttons and stick being
// the keys below. The input manager's names map to keys: button "FireN" is joystick button N-1, "Submit" Return,
// "Cancel" Escape, "Jump" Space; axis "Horizontal"/"Axis1" is Left/Right arrow (and A/D), "Vertical" is Down/Up
// arrow (and S/W), "Axis2" the same but inverted as a joystick's Y axis is; any other name reads as not pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Ended = 3,
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly List<KeyCode> s_Pending = new List<KeyCode>();

        internal static void Press(KeyCode key) => s_Pending.Add(key);

        /// <summary>At the start of a frame: last frame's keys go up, pressed keys go down.</summary>
        internal static void BeginFrame()
        {
            s_Up.Clear();
            s_Down.Clear();
            foreach (var k in s_Held)
            {
                s_Up.Add(k);
            }
            s_Held.Clear();
            foreach (var k in s_Pending)
            {
                s_Up.Remove(k);
                s_Down.Add(k);
                s_Held.Add(k);
            }
            s_Pending.Clear();
        }

        internal static void ResetState()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Pending.Clear();
        }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        public static bool GetButton(string buttonName) => ForButton(buttonName, s_Held);

        public static bool GetButtonDown(string buttonName) => ForButton(buttonName, s_Down);

        public static bool GetButtonUp(string buttonName) => ForButton(buttonName, s_Up);

        private static bool ForButton(string buttonName, HashSet<KeyCode> set)
        {
            switch (buttonName)
            {
                case "Submit":
                    return set.Contains(KeyCode.Return);
                case "Cancel":
                    return set.Contains(KeyCode.Escape);
                case "Jump":
                    return set.Contains(KeyCode.Space);
            }
            if (buttonName != null && buttonName.StartsWith("Fire", StringComparison.Ordinal) &&
                int.TryParse(buttonName.Substring(4), out var n) && n >= 1 && n <= 20)
            {
                return set.Contains(KeyCode.JoystickButton0 + (n - 1));
            }
            return false;
        }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                case "Axis1":
                    return Axis(KeyCode.LeftArrow, KeyCode.RightArrow) + Axis(KeyCode.A, KeyCode.D);
                case "Vertical":
                    return Axis(KeyCode.DownArrow, KeyCode.UpArrow) + Axis(KeyCode.S, KeyCode.W);
                case "Axis2":
                    return Axis(KeyCode.UpArrow, KeyCode.DownArrow) + Axis(KeyCode.W, KeyCode.S);
                default:
                    return 0f;
            }
        }

        private static float Axis(KeyCode negative, KeyCode positive) =>
            (s_Held.Contains(positive) ? 1f : 0f) - (s_Held.Contains(negative) ? 1f : 0f);

        public static int touchCount => 0;

        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        public static string[] GetJoystickNames()
        {
            var pad = Environment.GetEnvironmentVariable("DOTRIKE_GAME_PAD");
            return string.IsNullOrEmpty(pad) ? new string[0] : new[] { pad };
        }
    }
}
