// Stand-in for UnityEngine.Screen, QualitySettings and Cursor (Unity engine API, not available here): they keep what is set.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size shows at once here, where Unity applies a resolution change only when
            // the current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
