// The stand-in's content catalogue: what Addressables and LegacyResourcesAPI hand out by key. Each entry
// makes its asset once (a template: prefabs are not ticked); an unknown key gives null.
using System;
using System.Collections.Generic;

namespace StandIn
{
    public static partial class Catalogue
    {
        static readonly Dictionary<string, Func<object>> makers = new Dictionary<string, Func<object>>();
        static readonly Dictionary<string, object> made = new Dictionary<string, object>();
        static bool filled;

        public static void Add(string key, Func<object> make) => makers[key] = make;

        public static object Load(string key)
        {
            if (!filled) { filled = true; Fill(); }
            if (made.TryGetValue(key, out object asset)) return asset;
            if (!makers.TryGetValue(key, out Func<object> make)) return null;
            return made[key] = make();
        }

        /// <summary>Adds every entry (in the partial part that lists the game's assets).</summary>
        static partial void Fill();
    }
}
