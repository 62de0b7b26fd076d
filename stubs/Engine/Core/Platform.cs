// Stand-in for UnityEngine's Application, Screen and SystemInfo (an Android phone; paths from settings).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    [Flags]
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Application
    {
        static string s_PersistentDataPath;
        static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("PROGRAM_DATA");
                    SetPersistentDataPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : env);
                }
                return s_PersistentDataPath;
            }
        }

        public static void SetPersistentDataPath(string path)
        {
            s_PersistentDataPath = Path.GetFullPath(path);
            Directory.CreateDirectory(s_PersistentDataPath);
            PlayerPrefs.Unload();
        }

        public static string dataPath { get { return Engine.AssetsPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Engine.AssetsPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return "com.example.program"; } }
        public static string productName { get { return "Program"; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability { get { return s_Reachability; } }
        public static void SetInternetReachability(NetworkReachability value) { s_Reachability = value; }

        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// Only logs the URL, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        /// <summary>
        /// Only logs and sets QuitRequested, unlike Unity, which ends the player.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            QuitRequested = true;
        }

        /// <summary>
        /// Always grants, and RequestUserAuthorization finishes at once, unlike Unity, which asks
        /// the user.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return AsyncOperation.Done(); }

        internal static void ResetState()
        {
            QuitRequested = false;
            s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height stay fixed at 720 by 1280 whatever orientation is set, unlike Unity,
        /// which reports the live screen size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in"; } }
        public static string deviceName { get { return "Stand-in"; } }
        public static string deviceUniqueIdentifier { get { return "00000000-stand-in-device-000000000001"; } }
        public static bool supportsImageEffects { get { return true; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28 (Stand-in)"; } }
    }
}
