// Stand-in for RoR2.ContentManagement: content packs, their providers and the content manager that collects
// the providers when the host loads content, runs their three coroutines and indexes the packs into the
// catalogs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2.ContentManagement
{
    /// <summary>A list of assets in a content pack, added to in arrays.</summary>
    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        readonly List<T> assets = new List<T>();

        public int Length => assets.Count;
        public T this[int index] => assets[index];
        public void Add(T[] newAssets) { if (newAssets != null) assets.AddRange(newAssets); }
        public void Clear() => assets.Clear();
        public T[] ToArray() => assets.ToArray();
        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => assets.GetEnumerator();
    }

    public class ContentPack
    {
        public string identifier;
        public readonly NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<GameObject> networkedObjectPrefabs = new NamedAssetCollection<GameObject>();
        public readonly NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public readonly NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public readonly NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public readonly NamedAssetCollection<ItemDef> itemDefs = new NamedAssetCollection<ItemDef>();
        public readonly NamedAssetCollection<ArtifactDef> artifactDefs = new NamedAssetCollection<ArtifactDef>();
        public readonly NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();

        /// <summary>Adds everything in from to to (to keeps what it held).</summary>
        public static void Copy(ContentPack from, ContentPack to)
        {
            to.identifier = from.identifier;
            to.bodyPrefabs.Add(from.bodyPrefabs.ToArray());
            to.masterPrefabs.Add(from.masterPrefabs.ToArray());
            to.projectilePrefabs.Add(from.projectilePrefabs.ToArray());
            to.networkedObjectPrefabs.Add(from.networkedObjectPrefabs.ToArray());
            to.effectDefs.Add(from.effectDefs.ToArray());
            to.entityStateTypes.Add(from.entityStateTypes.ToArray());
            to.buffDefs.Add(from.buffDefs.ToArray());
            to.itemDefs.Add(from.itemDefs.ToArray());
            to.artifactDefs.Add(from.artifactDefs.ToArray());
            to.unlockableDefs.Add(from.unlockableDefs.ToArray());
        }
    }

    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    /// <summary>Progress reporting shared by the three coroutines' arguments.</summary>
    public class ContentPackLoadArgs
    {
        public float progress;
        public void ReportProgress(float progress) { this.progress = progress; }
    }
    public class LoadStaticContentAsyncArgs : ContentPackLoadArgs { }
    public class GetContentPackAsyncArgs : ContentPackLoadArgs
    {
        public ContentPack output;
        public int retriesRemaining;
    }
    public class FinalizeAsyncArgs : ContentPackLoadArgs { }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public delegate void CollectContentPackProvidersDelegate(AddContentPackProviderDelegate addContentPackProvider);

        /// <summary>Raised when content is loaded: each subscriber hands its providers over.</summary>
        public static event CollectContentPackProvidersDelegate collectContentPackProviders;

        static readonly List<ContentPack> loadedPacks = new List<ContentPack>();

        /// <summary>The packs of the last load, one per provider, in the order the providers were added.</summary>
        public static IReadOnlyList<ContentPack> allLoadedContentPacks => loadedPacks;
        public static bool contentLoaded { get; private set; }

        /// <summary>
        /// What the game does when it loads content: collects the providers, runs each provider's
        /// LoadStaticContentAsync, GenerateContentPackAsync (into a fresh pack) and FinalizeAsync to completion,
        /// then indexes what the packs hold into the catalogs.
        /// </summary>
        public static void LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(provider => { if (provider != null) providers.Add(provider); });

            loadedPacks.Clear();
            foreach (IContentPackProvider provider in providers)
                RunToEnd(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
            foreach (IContentPackProvider provider in providers)
            {
                var args = new GetContentPackAsyncArgs { output = new ContentPack { identifier = provider.identifier } };
                RunToEnd(provider.GenerateContentPackAsync(args));
                loadedPacks.Add(args.output);
            }
            foreach (IContentPackProvider provider in providers)
                RunToEnd(provider.FinalizeAsync(new FinalizeAsyncArgs()));

            IndexIntoCatalogs();
            contentLoaded = true;
        }

        /// <summary>Steps a coroutine to its end, nested enumerators included.</summary>
        static void RunToEnd(IEnumerator routine)
        {
            if (routine == null) return;
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) stack.Push(nested);
            }
        }

        static void IndexIntoCatalogs()
        {
            BuffCatalog.SetBuffDefs(loadedPacks.SelectMany(p => p.buffDefs).ToArray());
            ItemCatalog.SetItemDefs(loadedPacks.SelectMany(p => p.itemDefs).ToArray());
            // No pack adds equipment; the game's own (the elite aspects) is indexed.
            EquipmentCatalog.SetEquipmentDefs(Array.Empty<EquipmentDef>());
            EffectCatalog.SetEffectDefs(loadedPacks.SelectMany(p => p.effectDefs).ToArray());
            foreach (Type stateType in loadedPacks.SelectMany(p => p.entityStateTypes)) EntityStateCatalog.Register(stateType);
            foreach (UnlockableDef unlockableDef in loadedPacks.SelectMany(p => p.unlockableDefs)) UnlockableCatalog.Register(unlockableDef);
        }
    }
}
