using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Tests
{
    /// <summary>Live bodies as the game spawns them: a master with an inventory, and the body it controls.</summary>
    public static class Game
    {
        /// <summary>Starts the plug-in (once) and empties the world, so each test begins on a clean stage.</summary>
        public static void Reset()
        {
            _ = PluginHost.Plugin;
            StandIn.World.Reset();
        }

        public static CharacterBody Body(Vector3 position = default, TeamIndex team = TeamIndex.Monster, float maxHealth = 1000f, bool player = false, string nameToken = "TEST_BODY_NAME")
        {
            var masterObject = new GameObject("TestMaster");
            masterObject.AddComponent<Inventory>();
            CharacterMaster master = masterObject.AddComponent<CharacterMaster>();
            master.teamIndex = team;
            if (player) masterObject.AddComponent<PlayerCharacterMasterController>();

            var bodyObject = new GameObject("TestBody");
            bodyObject.transform.position = position;
            bodyObject.AddComponent<TeamComponent>().teamIndex = team;
            CharacterBody body = bodyObject.AddComponent<CharacterBody>();
            body.baseNameToken = nameToken;
            body.baseMaxHealth = maxHealth;
            body.baseDamage = 10f;
            body.baseMoveSpeed = 7f;
            body.isPlayerControlled = player;
            body.masterObject = masterObject;
            HealthComponent healthComponent = bodyObject.AddComponent<HealthComponent>();
            bodyObject.AddComponent<CharacterMotor>();
            var hurtBoxObject = new GameObject("HurtBox");
            hurtBoxObject.transform.SetParent(bodyObject.transform, false);
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            body.mainHurtBox = hurtBox;
            master.bodyInstanceObject = bodyObject;
            body.RecalculateStats();
            return body;
        }

        public static GameObject Load(string key) => Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();

        /// <summary>The Prime Meridian event, its arena centred at the origin.</summary>
        public static MeridianEventTriggerInteraction Arena()
        {
            var arena = new GameObject("MeridianEvent").AddComponent<MeridianEventTriggerInteraction>();
            arena.arenaCenter = arena.transform;
            return arena;
        }

        /// <summary>The boss of a phase (1 to 3) as the game spawns it, from its prefabs as the plug-in left them: the master, then its body.</summary>
        public static CharacterBody Boss(int phase, Vector3 position)
        {
            string[] masters = { GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossMaster_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardMaster_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardBrokenMaster_prefab };
            string[] bodies = { GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossBody_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossBodyLunarShard_prefab, GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.FalseSonBossBodyBrokenLunarShard_prefab };
            CharacterMaster master = Object.Instantiate(Load(masters[phase - 1])).GetComponent<CharacterMaster>();
            master.teamIndex = TeamIndex.Monster;
            master.bodyPrefab = Load(bodies[phase - 1]);
            return master.SpawnBody(position, Quaternion.identity);
        }
    }
}
