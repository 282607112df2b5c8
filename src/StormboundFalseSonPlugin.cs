using BepInEx;
using StormboundFalseSon.Changes;
using StormboundFalseSon.Modules;

namespace StormboundFalseSon
{
    /// <summary>
    /// The plugin the mod loader creates. Its identifier is the one the content pack provider gives.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class StormboundFalseSonPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.Renvirix.StormboundFalseSon";
        public const string PluginName = "StormboundFalseSon";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Set first in Awake, because the asset bundle path is built from its Location.
        /// </summary>
        public static PluginInfo PInfo;

        public void Awake()
        {
            PInfo = Info;
            Log.Init(Logger);
            Configs.SetupConfig(Config);
            // Content is registered inside Awake, before the game collects the providers.
            new ContentPacks().Initialize();
            new Main().Initialize();
        }
    }
}
