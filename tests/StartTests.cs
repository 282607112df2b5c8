/*
 * Starts the plugin and checks everything its start-up registers. Neither start log may contain
 * error, fatal or exception lines. The plugin's content pack must hold the expected effect, entity
 * state, projectile, buff and unlockable definitions. The item and artifact must be wired to their
 * catalog entries and unlock. The three boss body and master prefabs must carry the changed base
 * stats and the added manager components.
 */
using System.Linq;
using BepInEx.Logging;
using R2API;
using RoR2;
using RoR2.ContentManagement;
using StormboundFalseSon.Changes;
using UnityEngine;
using Xunit;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRegistersTheContentAndSetsUpTheBoss()
        {
            _ = PluginHost.Plugin;
            // Log lines are matched by their level prefix, so any error or fatal entry from the
            // plugin, or any exception or error from the engine, fails the test.
            Assert.DoesNotContain(PluginHost.StartLog, l => l.StartsWith("[Error") || l.StartsWith("[Fatal"));
            Assert.DoesNotContain(PluginHost.StartEngineLog, l => l.StartsWith("[Exception]") || l.StartsWith("[Error]"));

            // The plugin's pack is found by its GUID and must be the only one with it.
            ContentPack pack = ContentManager.allLoadedContentPacks.Single(p => p.identifier == StormboundFalseSonPlugin.PluginGUID);
            Assert.Equal(9, pack.effectDefs.Length);
            Assert.Equal(new[] { "FireGoldLaser", "GeodeRegenerate" }, pack.entityStateTypes.Select(t => t.Name));
            Assert.Equal(new[] { "auriBeam", "fsOrb1", "fsOrb2", "fsOrb3", "fsOrb4", "fsOrb5", "fsOrb6" }, pack.projectilePrefabs.Select(p => p.name));
            // Buff defs are compared in registration order, and each must have a catalog index
            // once content is loaded.
            Assert.Equal(new[] { Main.StormboundDevastatorDebuff, Main.LaserTargetDebuff, Main.LaserCrystalDebuff, Main.LaserGoldDebuff, Main.FalseSonBossBuff, Main.AuriArmorBuff, Main.GeodeRegenBuff, Main.GeodeSpeedBuff, Main.HiddenLightningInvincibility, Main.ChargingBuff, Main.StormboundParryBuff }, pack.buffDefs);
            Assert.All(pack.buffDefs, b => Assert.NotEqual(BuffIndex.None, b.buffIndex));
            Assert.Equal("Artifacts.ArtifactOfThunder", Assert.Single(pack.unlockableDefs).cachedName);

            Assert.NotEqual(ItemIndex.None, EyeOfTheStorm.eyetemDef.itemIndex);
            Assert.NotEqual(PickupIndex.none, PickupCatalog.FindPickupIndex(EyeOfTheStorm.eyetemDef.itemIndex));
            // Only one artifact is loaded across all packs, and it unlocks through
            // thunderUnlockDef.
            ArtifactDef artifact = Assert.Single(ContentManager.allLoadedContentPacks.SelectMany(p => p.artifactDefs));
            Assert.Same(HardModeUnlock.thunderUnlockDef, artifact.unlockableDef);

            CharacterBody[] bodies = new[] { GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossBody_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossBodyLunarShard_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossBodyBrokenLunarShard_prefab }
                .Select(k => Game.Load(k).GetComponent<CharacterBody>()).ToArray();
            // Base health rises by 100 per phase from 1000, armor is 25 on all three, and phases 2
            // and 3 move 15 % faster than phase 1.
            Assert.Equal(new[] { 1000f, 1100f, 1200f }, bodies.Select(b => b.baseMaxHealth));
            Assert.All(bodies, b => Assert.Equal(25f, b.baseArmor));
            Assert.Equal(bodies[0].baseMoveSpeed * 1.15f, bodies[1].baseMoveSpeed, 4);
            Assert.Equal(bodies[0].baseMoveSpeed * 1.15f, bodies[2].baseMoveSpeed, 4);
            Assert.All(bodies, b => Assert.NotNull(b.GetComponent<Main.StormboundKnockbackManager>()));
            foreach (string master in new[] { GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossMaster_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardMaster_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardBrokenMaster_prefab })
                Assert.NotNull(Game.Load(master).GetComponent<Main.StormboundSkillManager>());
        }
    }
}
