// Stand-in for UnityEngine.Application and Screen: a running player with fixed values.
namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isBatchMode => true;
        public static bool isEditor => false;
        public static string version => "1.0";
        public static string unityVersion => "2021.3";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string dataPath => System.AppContext.BaseDirectory;
        public static string persistentDataPath => System.IO.Path.GetTempPath();
        public static int targetFrameRate = -1;
        /// <summary>
        /// Quit does nothing here, unlike a built Unity player, which exits.
        /// </summary>
        public static void Quit() { }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}
