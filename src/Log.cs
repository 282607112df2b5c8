using BepInEx.Logging;

namespace StormboundFalseSon
{
    /// <summary>
    /// Writes through the plugin's logger. Init must run before any other call.
    /// </summary>
    internal static class Log
    {
        private static ManualLogSource logSource;

        internal static void Init(ManualLogSource source)
        {
            logSource = source;
        }

        internal static void Message(object data) => logSource.LogMessage(data);
        internal static void Info(object data) => logSource.LogInfo(data);
        internal static void Warning(object data) => logSource.LogWarning(data);
        internal static void Error(object data) => logSource.LogError(data);
    }
}
