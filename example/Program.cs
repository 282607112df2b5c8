// Starts the plug-in in the stand-in host and prints what started.
// Usage: dotnet run --project example [config folder]
using System;
using System.IO;
using RiskOfOptions;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string configFolder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
            var plugin = Host.Start(configFolder);
            Console.WriteLine($"Started {plugin.Info.Metadata.GUID} {plugin.Info.Metadata.Version}");
            Console.WriteLine($"Config: {plugin.Config.Count} entries in {plugin.Config.ConfigFilePath}; {ModSettingsManager.Options.Count} options");
        }
    }
}
