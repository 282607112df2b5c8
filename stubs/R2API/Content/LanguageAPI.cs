// Stand-in for R2API's LanguageAPI: tokens and their text, with overlays that take precedence while they are
// in place. RoR2.Language.GetString reads them through LanguageAPI.Lookup.
using System.Collections.Generic;
using System.Linq;

namespace R2API
{
    public static class LanguageAPI
    {
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        static readonly List<LanguageOverlay> overlays = new List<LanguageOverlay>();

        public class LanguageOverlay
        {
            public readonly string token;
            public readonly string text;
            internal LanguageOverlay(string token, string text) { this.token = token; this.text = text; }
            /// <summary>Takes the overlay away again.</summary>
            public void Remove() => overlays.Remove(this);
        }

        public static void Add(string key, string value) => tokens[key] = value;

        public static LanguageOverlay AddOverlay(string key, string value)
        {
            var overlay = new LanguageOverlay(key, value);
            overlays.Add(overlay);
            return overlay;
        }

        /// <summary>The text of a token: the newest overlay, else what Add gave, else null.</summary>
        public static string Lookup(string token)
        {
            if (token == null) return null;
            LanguageOverlay overlay = overlays.LastOrDefault(o => o.token == token);
            if (overlay != null) return overlay.text;
            return tokens.TryGetValue(token, out string text) ? text : null;
        }
    }
}
