using System;
using System.IO;
using System.Linq;
using StormboundFalseSon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StormboundFalseSon.Tests
{
    /// <summary>
    /// Starts the plug-in once per test run, as the example does, from a config file written beforehand
    /// with custom configuration on. What start read is kept; then the switch is turned off, so every
    /// test runs on the built-in values.
    /// </summary>
    public static class PluginHost
    {
        public static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "sfs-tests-" + Guid.NewGuid().ToString("N"));
        public static float StartScalingMult, StartLunarRuinCap;
        /// <summary>What the start logged, through the loader's log and the engine's.</summary>
        public static string[] StartLog, StartEngineLog;
        static StormboundFalseSonPlugin plugin;

        public static StormboundFalseSonPlugin Plugin
        {
            get
            {
                // Compared as a plain reference: the host object may be destroyed by a world reset.
                if ((object)plugin != null) return plugin;
                Directory.CreateDirectory(ConfigFolder);
                File.WriteAllText(Path.Combine(ConfigFolder, StormboundFalseSonPlugin.PluginGUID + ".cfg"),
                    "[!!!IMPORTANT!!!]\nEnable Configuration = true\n\n[False Son]\nScaling Multiplier = 1.5\nLunar Ruin Damage Cap = 2\n");
                plugin = Example.Host.Start(ConfigFolder);
                StartLog = BepInEx.Logging.ManualLogSource.Lines.ToArray();
                StartEngineLog = UnityEngine.Debug.logged.ToArray();
                StartScalingMult = Configs.scalingMult;
                StartLunarRuinCap = Configs.lunarRuinCap;
                Configs.enableConfigs.Value = false;
                return plugin;
            }
        }
    }
}
