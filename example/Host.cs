// The host's part of starting the plug-in, as the mod loader does it: the loader's config folder, a game
// object with the plug-in component (its Awake runs), and the plug-in listed among the loaded ones.
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using StormboundFalseSon;
using UnityEngine;

namespace Example
{
    public static class Host
    {
        public static StormboundFalseSonPlugin Start(string configFolder)
        {
            Directory.CreateDirectory(configFolder);
            Paths.ConfigPath = configFolder;
            var manager = new GameObject("BepInEx_Manager");
            var plugin = manager.AddComponent<StormboundFalseSonPlugin>();
            Chainloader.PluginInfos[plugin.Info.Metadata.GUID] = plugin.Info;
            return plugin;
        }
    }
}
