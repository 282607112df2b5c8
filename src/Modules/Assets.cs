/*
 * Loads the mod's asset bundle from a file beside the plugin assembly and keeps it in a static
 * field for other code to read.
 */
using System.IO;
using UnityEngine;

namespace StormboundFalseSon.Modules
{
	public static class Assets
    {
        public static AssetBundle mainBundle;
        public const string bundleName = "StormboundFalseSonAssetBundle.bundle";
        public const string assetBundleFolder = "assetbundles";
        public static string AssetBundlePath
        {
            get
            {
                return Path.Combine(Path.GetDirectoryName(StormboundFalseSonPlugin.PInfo.Location), bundleName);
            }
        }

        public static void Init()
        {
            // Init must run before mainBundle is read; if the file is missing, LoadFromFile
            // returns null and mainBundle stays null.
            mainBundle = AssetBundle.LoadFromFile(AssetBundlePath);
        }
    }
}
