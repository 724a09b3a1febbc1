// Stand-in for the Unity engine: UnityEngine.Screen. The screen is a size the program sets (SetResolution);
// it starts at 1080x1920, a portrait phone screen.
namespace UnityEngine
{
    public static class Screen
    {
        private const int DefaultWidth = 1080;
        private const int DefaultHeight = 1920;

        static Screen()
        {
            Engine.Resetting += ResetState;
        }

        public static int width { get; private set; } = DefaultWidth;

        public static int height { get; private set; } = DefaultHeight;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void ResetState()
        {
            width = DefaultWidth;
            height = DefaultHeight;
        }
    }
}
