// Starts the plug-in in the stand-in host and prints what started.
// Usage: dotnet run --project example [config folder]
using System;
using System.IO;
using System.Linq;
using RoR2.ContentManagement;
using RiskOfOptions;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no argument, the config folder is BepInEx/config inside the directory the
            // program runs from.
            string configFolder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
            var plugin = Host.Start(configFolder);
            Console.WriteLine($"Started {plugin.Info.Metadata.GUID} {plugin.Info.Metadata.Version}");
            // plugin.Config.Count counts bound entries only; values read from the file that no
            // Bind has claimed yet are not included in it.
            Console.WriteLine($"Config: {plugin.Config.Count} entries in {plugin.Config.ConfigFilePath}; {ModSettingsManager.Options.Count} options");
            // Each loaded pack gets one summary line of counts, then name lists for its states,
            // projectiles, buffs, items, artifacts and unlockables.
            foreach (ContentPack pack in ContentManager.allLoadedContentPacks)
            {
                Console.WriteLine($"Content pack {pack.identifier}: {pack.effectDefs.Length} effects, {pack.entityStateTypes.Length} entity states, {pack.projectilePrefabs.Length} projectiles, {pack.buffDefs.Length} buffs, {pack.itemDefs.Length} items, {pack.artifactDefs.Length} artifacts, {pack.unlockableDefs.Length} unlockables");
                Console.WriteLine("  states: " + string.Join(", ", pack.entityStateTypes.Select(t => t.Name)));
                Console.WriteLine("  projectiles: " + string.Join(", ", pack.projectilePrefabs.Select(p => p.name)));
                Console.WriteLine("  buffs: " + string.Join(", ", pack.buffDefs.Select(b => b.name)));
                // Artifacts and unlockables are listed by cachedName, the other kinds by their
                // object or type name.
                Console.WriteLine("  items: " + string.Join(", ", pack.itemDefs.Select(i => i.name)) + "; artifacts: " + string.Join(", ", pack.artifactDefs.Select(a => a.cachedName)) + "; unlockables: " + string.Join(", ", pack.unlockableDefs.Select(u => u.cachedName)));
            }
        }
    }
}
