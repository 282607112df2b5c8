// Stand-in for R2API's ContentAddition: content added through it goes into R2API's own content pack, which
// it hands to ContentManager when the game collects the providers.
using System;
using System.Collections;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;

namespace R2API
{
    public static class ContentAddition
    {
        /// <summary>R2API's pack: what was added so far.</summary>
        public static readonly ContentPack contentPack = new ContentPack { identifier = "R2API.ContentAddition" };

        static ContentAddition()
        {
            ContentManager.collectContentPackProviders += add => add(new Provider());
        }

        public static bool AddArtifactDef(ArtifactDef artifactDef) => Add(contentPack.artifactDefs, artifactDef);
        public static bool AddItemDef(ItemDef itemDef) => Add(contentPack.itemDefs, itemDef);
        public static bool AddBuffDef(BuffDef buffDef) => Add(contentPack.buffDefs, buffDef);
        public static bool AddUnlockableDef(UnlockableDef unlockableDef) => Add(contentPack.unlockableDefs, unlockableDef);
        public static bool AddEffect(GameObject effect)
        {
            // R2API refuses an effect without an EffectComponent; here any live object is wrapped,
            // and a repeated add is not caught.
            if (!effect) return false;
            contentPack.effectDefs.Add(new[] { new EffectDef(effect) });
            return true;
        }
        /// <summary>
        /// R2API refuses a projectile, body, master or networked object lacking its kind's
        /// component; here any live object not yet added is taken.
        /// </summary>
        public static bool AddProjectile(GameObject projectile) => Add(contentPack.projectilePrefabs, projectile);
        public static bool AddBody(GameObject body) => Add(contentPack.bodyPrefabs, body);
        public static bool AddMaster(GameObject master) => Add(contentPack.masterPrefabs, master);
        public static bool AddNetworkedObject(GameObject networkedObject) => Add(contentPack.networkedObjectPrefabs, networkedObject);
        public static bool AddEntityState(Type entityStateType, out bool wasAdded)
        {
            wasAdded = entityStateType != null && Array.IndexOf(contentPack.entityStateTypes.ToArray(), entityStateType) < 0;
            if (wasAdded) contentPack.entityStateTypes.Add(new[] { entityStateType });
            return wasAdded;
        }

        static bool Add<T>(NamedAssetCollection<T> collection, T asset) where T : UnityEngine.Object
        {
            if (!asset || Array.IndexOf(collection.ToArray(), asset) >= 0) return false;
            collection.Add(new[] { asset });
            return true;
        }

        class Provider : IContentPackProvider
        {
            public string identifier => contentPack.identifier;
            public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args) { args.ReportProgress(1f); yield break; }
            public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
            {
                ContentPack.Copy(contentPack, args.output);
                args.ReportProgress(1f);
                yield break;
            }
            public IEnumerator FinalizeAsync(FinalizeAsyncArgs args) { args.ReportProgress(1f); yield break; }
        }
    }
}
