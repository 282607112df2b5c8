/*
 * Registers the mod's effects, entity states, projectiles, buffs and unlockables with the game's
 * content system. Initialize runs the Assets, Effects, States and Projectiles setup first, then
 * subscribes so that the content manager adds this provider. During loading,
 * LoadStaticContentAsync fills the shared contentPack from those modules' static lists, and
 * GenerateContentPackAsync hands that pack to the game.
 */
using RoR2;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoR2.ContentManagement;
using StormboundFalseSon.Modules;
using StormboundFalseSon;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StormboundFalseSon.Modules
{
    internal class ContentPacks : IContentPackProvider
    {
        public string identifier
        {
            get { return StormboundFalseSonPlugin.PluginGUID; }
        }

        public void Initialize()
        {
            Assets.Init();
            Effects.RegisterEffects();
            States.RegisterStates();
            Projectiles.RegisterProjectiles();

            // The callback adds this instance only when the content manager collects providers,
            // which happens after the module setup calls above.
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;
        }

        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(this);
        }

        internal ContentPack contentPack = new ContentPack();

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            contentPack.identifier = identifier;
            // ToArray takes each list as it is at this moment, so entries added later do not reach
            // the pack.
            contentPack.effectDefs.Add(Effects.effectDefs.ToArray());
            contentPack.entityStateTypes.Add(States.entityStates.ToArray());
            contentPack.projectilePrefabs.Add(Projectiles.projectilePrefabs.ToArray());
            contentPack.buffDefs.Add(Buffs.buffDefs.ToArray());
            contentPack.unlockableDefs.Add(Unlockables.unlockableDefs.ToArray());

            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // The output is built from the pack filled in LoadStaticContentAsync, so loading must
            // have run first.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
