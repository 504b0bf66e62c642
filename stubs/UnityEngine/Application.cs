// Stand-in for Unity's UnityEngine API: Application (data path on disk, quit with wantsToQuit).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        private static bool hasQuit;

        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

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

        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static bool isPlaying => !hasQuit;
        public static bool isFocused => true;
        public static string version => "1.0.0";
        public static string productName => "PuzzleMMO";
        public static string companyName => "MIVENOR";
        public static string identifier => "com.mivenor.puzzlemmo";
        public static string unityVersion => "2020.3.0f1";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool HasQuit => hasQuit;

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (hasQuit) return;
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Select(f => f()).ToList().Contains(false)) return;
            quitting?.Invoke();
            foreach (var b in Host.LiveBehaviours()) Lifecycle.Call(b, "OnApplicationQuit");
            hasQuit = true;
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        internal static void ResetState()
        {
            hasQuit = false;
            wantsToQuit = null;
            quitting = null;
            targetFrameRate = -1;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
        Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
}
