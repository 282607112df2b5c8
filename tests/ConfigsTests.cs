/*
 * Checks the plugin's config handling. Startup reads the values stored in the config file. The
 * Enable Configuration switch moves every field between those file values and the built-in
 * defaults, and when off it greys out every settings option except itself and the FPS threshold. A
 * fresh run of Example.dll into a new folder writes each entry at its default.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using RiskOfOptions;
using Xunit;

namespace StormboundFalseSon.Tests
{
    public class ConfigsTests
    {
        [Fact]
        public void StartReadsTheFileAndTheSwitchTogglesEveryField()
        {
            // Reading Plugin starts the plugin host. The Start values are what it read from the
            // file before the switch was touched.
            _ = PluginHost.Plugin;
            Assert.Equal(1.5f, PluginHost.StartScalingMult);
            Assert.Equal(2f, PluginHost.StartLunarRuinCap);

            Configs.enableConfigs.Value = true;
            Assert.Equal(1.5f, Configs.scalingMult);
            Assert.DoesNotContain(ModSettingsManager.Options, o => o.IsDisabled);

            Configs.enableConfigs.Value = false;
            // With the switch off, fields fall back to their defaults: the scaling multiplier
            // reads 1.2 rather than the file's 1.5.
            Assert.Equal(1.2f, Configs.scalingMult);
            Assert.Equal(1.5f, Configs.lunarRuinCap);
            var enabled = ModSettingsManager.Options.Where(o => !o.IsDisabled).Select(o => o.ConfigEntry.Definition.Key);
            Assert.Equal(new[] { "Enable Configuration", "Laser Light FPS Threshold" }, enabled.OrderBy(k => k));
            // The switch's new value is also saved back to the config file.
            Assert.Contains("Enable Configuration = false", File.ReadAllText(PluginHost.Plugin.Config.ConfigFilePath));
        }

        [Fact]
        public void AFreshStartWritesEveryEntryAtItsBuiltInDefault()
        {
            _ = PluginHost.Plugin;
            string folder = PluginHost.ConfigFolder + "-fresh";
            string example = Path.Combine(System.AppContext.BaseDirectory, "Example.dll");
            // Example.dll runs as a separate process with a new folder, so the defaults are
            // written with no existing file. Standard output is read to the end before waiting, so
            // a full pipe cannot hold the child up.
            using (Process p = Process.Start(new ProcessStartInfo("dotnet", $"\"{example}\" \"{folder}\"") { RedirectStandardOutput = true }))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
            string[] lines = File.ReadAllLines(Path.Combine(folder, StormboundFalseSonPlugin.PluginGUID + ".cfg"));
            foreach (var option in ModSettingsManager.Options)
            {
                var entry = option.ConfigEntry;
                Assert.Contains($"{entry.Definition.Key} = {Text(entry.DefaultValue)}", lines);
            }
            Assert.Contains("Scaling Multiplier = 1.2", lines);
        }

        /// <summary>
        /// Bools are written in lowercase and other values with the invariant culture, so 1.2 never
        /// appears as 1,2.
        /// </summary>
        static string Text(object value) => value is bool b ? (b ? "true" : "false") : string.Format(CultureInfo.InvariantCulture, "{0}", value);
    }
}
