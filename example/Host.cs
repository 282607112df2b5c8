// The host's part of starting the plug-in, as the mod loader and the game do it: the loader's config folder,
// a game object with the plug-in component (its Awake runs), the plug-in listed among the loaded ones, and
// then the game loading its content, which collects the plug-in's content pack provider.
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using RoR2.ContentManagement;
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
            ContentManager.LoadContent();
            return plugin;
        }
    }
}
