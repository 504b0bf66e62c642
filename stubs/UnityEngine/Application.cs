// Stand-in for Unity's UnityEngine API: Application (data path on disk, quit with wantsToQuit).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        private static bool hasQuit;
        private static bool quitStarted;

        public static event Func<bool> wantsToQuit;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "PuzzleMMO");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// False after Quit here; in a Unity build isPlaying is always true.
        /// </summary>
        public static bool isPlaying => !hasQuit;
        /// <summary>
        /// Fixed here; Unity returns the project's version setting.
        /// </summary>
        public static string version => "1.0.0";

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (quitStarted) return;
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Select(f => f()).ToList().Contains(false)) return;
            if (quitStarted) return;
            quitStarted = true;
            foreach (var b in Host.LiveBehaviours()) Lifecycle.Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            hasQuit = true;
        }

        internal static void ResetState()
        {
            hasQuit = false;
            quitStarted = false;
            wantsToQuit = null;
        }
    }
}
