// Stand-in for the Unity engine: UnityEngine.Screen. The screen is a size the program sets (SetResolution);
// it starts at 1080x1920, a portrait phone screen.
namespace UnityEngine
{
    public static class Screen
    {
        public const int DefaultWidth = 1080;
        public const int DefaultHeight = 1920;

        static Screen()
        {
            Engine.Resetting += ResetState;
        }

        public static int width { get; private set; } = DefaultWidth;

        public static int height { get; private set; } = DefaultHeight;

        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void ResetState()
        {
            width = DefaultWidth;
            height = DefaultHeight;
            fullScreen = true;
        }
    }
}
