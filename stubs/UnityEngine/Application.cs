// Stand-in for UnityEngine.Application (Unity engine API, not available here): paths of this machine; Quit sets HasQuit for the host.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        // Stand-in only: set by Quit; the host ends when it sees it.
        public static bool HasQuit;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "brawler");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void Quit() { HasQuit = true; }
    }
}
