// Stand-in for UnityEngine.AssetBundle. The plug-in's bundle is a placeholder text file: one asset a line,
//     <name> | <type> | <components or settings, separated by ';'>
// where a GameObject line named "<prefab>/<child>/..." adds a child below an earlier prefab, a component
// may carry "material=<material asset name>", and a Material line "shader=<name>; renderQueue=<n>".
// Lines starting with '#' are comments. LoadFromFile reads it and hands out blank assets (templates).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Null (and an error logged) when the file is missing, as the engine does.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            // Reads the file as text lines, unlike Unity, which loads a built binary bundle.
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split('|').Select(p => p.Trim()).ToArray();
                bundle.Read(parts[0], parts.Length > 1 ? parts[1] : "Object", parts.Length > 2 ? parts[2] : "");
            }
            return bundle;
        }

        void Read(string assetName, string type, string settings)
        {
            var entries = settings.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            string shortName = Path.GetFileNameWithoutExtension(assetName.Split('/').Last());
            switch (type)
            {
                case "Sprite":
                    assets[assetName] = new Sprite { name = shortName, texture = new Texture2D { name = shortName } };
                    break;
                case "Texture2D":
                    assets[assetName] = new Texture2D { name = shortName };
                    break;
                case "Material":
                    var shader = new Shader { name = Setting(entries, "shader") ?? "Standard" };
                    var material = new Material(shader) { name = shortName };
                    if (int.TryParse(Setting(entries, "renderQueue"), out int queue)) material.renderQueue = queue;
                    assets[assetName] = material;
                    break;
                case "GameObject":
                    GameObject go = PrefabOrChild(assetName, shortName);
                    foreach (string entry in entries) AddComponent(go, entry);
                    break;
                default:
                    assets[assetName] = new Object { name = shortName };
                    break;
            }
        }

        static string Setting(List<string> entries, string key)
            => entries.Select(e => e.Split('=')).Where(kv => kv.Length == 2 && kv[0].Trim() == key).Select(kv => kv[1].Trim()).FirstOrDefault();

        /// <summary>"Assets/x.prefab" makes a prefab; "Assets/x.prefab/Child" a child object of it.</summary>
        GameObject PrefabOrChild(string assetName, string shortName)
        {
            string prefabName = assets.Keys.Where(k => assetName.StartsWith(k + "/", StringComparison.OrdinalIgnoreCase)).OrderByDescending(k => k.Length).FirstOrDefault();
            if (prefabName == null)
            {
                GameObject prefab = GameObject.CreateTemplate(shortName);
                assets[assetName] = prefab;
                return prefab;
            }
            Transform parent = ((GameObject)assets[prefabName]).transform;
            string[] path = assetName.Substring(prefabName.Length + 1).Split('/');
            foreach (string childName in path)
            {
                Transform child = parent.Find(childName);
                if (child == null)
                {
                    GameObject childObject = GameObject.CreateTemplate(childName);
                    childObject.transform.SetParent(parent, false);
                    child = childObject.transform;
                }
                parent = child;
            }
            return parent.gameObject;
        }

        void AddComponent(GameObject go, string entry)
        {
            string typeName = entry.Split(' ')[0];
            Type type = typeof(Object).Assembly.GetType("UnityEngine." + typeName) ?? typeof(Object).Assembly.GetType(typeName);
            if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogWarning("Asset bundle: unknown component " + typeName); return; }
            Component c = go.AddComponent(type);
            string materialName = Setting(entry.Substring(typeName.Length).Split(' ').ToList(), "material");
            if (c is Renderer r && materialName != null && assets.TryGetValue(materialName, out Object m)) r.sharedMaterial = (Material)m;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type)
        {
            if (name != null && assets.TryGetValue(name, out Object asset) && type.IsInstanceOfType(asset)) return asset;
            return assets.Values.FirstOrDefault(a => type.IsInstanceOfType(a) && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        }
        public T[] LoadAllAssets<T>() where T : Object => assets.Values.OfType<T>().ToArray();
        public Object[] LoadAllAssets() => assets.Values.ToArray();
        public Object[] LoadAllAssets(Type type) => assets.Values.Where(type.IsInstanceOfType).ToArray();
        public string[] GetAllAssetNames() => assets.Keys.ToArray();
        public bool Contains(string name) => assets.ContainsKey(name);
        /// <summary>
        /// Unload does nothing here, even with true, unlike Unity, which unloads the bundle and,
        /// with true, also its loaded assets.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
