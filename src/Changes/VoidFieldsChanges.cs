/*
 * When the arena is beaten and the conditions check passes, the server spawns a networked
 * controller at a fixed spot. The check covers the required expansion and entitlement, plus the
 * banned flag taken from the static import. The controller places up to voidGeodeCount mini geodes
 * at shuffled preset spots and announces the portal. It then counts destroyed geodes each physics
 * tick and, once enough are gone, spawns the portal at that same spot and stops checking.
 * Initialize must run first to attach the controller component and tune the geode light.
 */
using R2API;
using RoR2;
using RoR2.EntitlementManagement;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using static EntityStates.Missions.MiniGeodeTracker.Listening;
using static RoR2.Chat;

namespace StormboundFalseSon.Changes
{
    public class VoidFieldsChanges
    {
        /// <summary>
        /// Registered for networking. The light is tuned on this prefab in Initialize, so every
        /// spawned geode shares those settings.
        /// </summary>
        public static GameObject miniGeode = PrefabAPI.InstantiateClone(
            Addressables.LoadAssetAsync<GameObject>(
                RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2.MiniGeodeBody_prefab)
            .WaitForCompletion(),
            "StormboundMiniGeode", true);

        /// <summary>
        /// An empty networked prefab that exists only to carry the controller component.
        /// </summary>
        public static GameObject geodeController = PrefabAPI.CreateEmptyPrefab("StormboundVoidFieldsGeodeController");
        public void Initialize()
        {
            geodeController.AddComponent<VoidFieldsGeodeController>();
            ArenaMissionController.onBeatArena += OnBeatArena;

            Light light = miniGeode.GetComponentInChildren<Light>();
            if (light)
            {
                light.intensity = Configs.voidLightIntensity;
                light.range = Configs.voidLightRange;
            }
        }
        public void OnBeatArena()
        {
            // The controller is spawned only on the server and only when the conditions check
            // passes.
            if (ValidateConditions() && NetworkServer.active)
            {
                GameObject controllerObject = UnityEngine.Object.Instantiate(geodeController, new Vector3(-182.68f, 45.99f, 229.69f), Quaternion.identity);
                NetworkServer.Spawn(controllerObject);
            }
        }
        private void OnArenaStart(On.RoR2.ArenaMissionController.orig_OnStartServer orig, ArenaMissionController self)
        {
            orig(self);
            if (VoidFieldsChanges.ValidateConditions() && NetworkServer.active)
            {
                GameObject controllerObject = UnityEngine.Object.Instantiate(geodeController, new Vector3(-182.68f, 45.99f, 229.69f), Quaternion.identity);
                NetworkServer.Spawn(controllerObject);
            }
        }
        private static bool ValidateConditions()
        {
            // Passes when no expansion is required or the run has it enabled.
            bool valid4 = !requiredExpansion || Run.instance.IsExpansionEnabled(requiredExpansion);
            // Passes when no entitlement is needed, or when any network user or any local user has
            // it.
            bool valid3 = (!requiredExpansion.requiredEntitlement || EntitlementManager.networkUserEntitlementTracker.AnyUserHasEntitlement(requiredExpansion.requiredEntitlement))
                || EntitlementManager.localUserEntitlementTracker.AnyUserHasEntitlement(requiredExpansion.requiredEntitlement);
            // True only when the flag name is non-empty and set in the run. When true, it blocks
            // the controller.
            bool valid1 = !string.IsNullOrEmpty(bannedFalseSonBossCompleteEventFlag) && Run.instance.GetEventFlag(bannedFalseSonBossCompleteEventFlag);

            return valid3 && valid4 && !valid1;
        }
        public class VoidFieldsGeodeController : NetworkBehaviour
        {
            /// <summary>
            /// Seeded from the stage RNG only when the portal is about to spawn.
            /// </summary>
            private Xoroshiro128Plus rng;
            public bool geodesDestroyed = false;
            public List<GameObject> geodeList = new List<GameObject>();
            public PortalSpawner colossusPortalSpawner;

            public static InteractableSpawnCard colossusPortalCard = Addressables.LoadAssetAsync<InteractableSpawnCard>(
                RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2.iscColossusPortal_asset).WaitForCompletion();

            /// <summary>
            /// Nine preset geode spots, each with a position and Euler rotation. Start shuffles
            /// this shared static array in place.
            /// </summary>
            public static SpawnLocation[] geodeSpawns = new SpawnLocation[]
            {
                new SpawnLocation(
                    new Vector3(108.64f, 41.42f, 245.12f),
                    new Vector3(0f, 0f, 0f)),
                new SpawnLocation(
                    new Vector3(35.44f, 21.62f, 162.12f),
                    new Vector3(0f, 0f, 340f)),
                new SpawnLocation(
                    new Vector3(-135.24f, 28.27f, 78.24f),
                    new Vector3(90f, 0f, 15f)),
                new SpawnLocation(
                    new Vector3(-89.88f, 80.28f, 103.03f),
                    new Vector3(350f, 0f, 0f)),
                new SpawnLocation(
                    new Vector3(-19.55f, 4.99f, 19.68f),
                    new Vector3(0f, 0f, 0f)),
                new SpawnLocation(
                    new Vector3(-233.1f, 17.52f, -45.96f),
                    new Vector3(350f, 0f, 30f)),
                new SpawnLocation(
                    new Vector3(-209.79f, 7.96f, 187.8f),
                    new Vector3(90f, 0f, 110f)),
                new SpawnLocation(
                    new Vector3(155.08f, 28.3f, 81.08f),
                    new Vector3(180f, 0f, 0f)),
                new SpawnLocation(
                    new Vector3(-62.94f, 6.99f, 207.67f),
                    new Vector3(0f, 0f, 0f)),
            };
            public void Start()
            {
                // The spawner starts with no stage requirement and a spawn range of 0 to 5 units.
                colossusPortalSpawner = base.gameObject.AddComponent<PortalSpawner>();
                colossusPortalSpawner.hasRegisteredToTeleporter = false;
                colossusPortalSpawner.portalSpawnCard = colossusPortalCard;
                colossusPortalSpawner.spawnMessageToken = "PORTAL_STORM_OPEN";
                colossusPortalSpawner.willSpawn = true;
                colossusPortalSpawner.minSpawnDistance = 0f;
                colossusPortalSpawner.maxSpawnDistance = 5f;
                colossusPortalSpawner.minStagesCleared = 0;
                geodesDestroyed = false;
                // After the shuffle, the first voidGeodeCount entries are used. The spawnCount
                // check keeps the index inside the array.
                Util.ShuffleArray(geodeSpawns);
                int spawnCount = geodeSpawns.Length;
                for (int i = 0; i < Configs.voidGeodeCount; i++)
                {
                    if(spawnCount >= i + 1)
                    {
                        Vector3 position = geodeSpawns[i].pos;
                        Vector3 rotation = geodeSpawns[i].rot;
                        SpawnGeode(position, rotation);
                    }
                }
                // The announcement goes only from the server.
                if (NetworkServer.active)
                {
                    Chat.SendBroadcastChat(new SimpleChatMessage
                    {
                        baseToken = "PORTAL_STORM_WILL_OPEN",
                    });
                }
            }
            public void FixedUpdate()
            {
                if (NetworkServer.active && !geodesDestroyed)
                {
                    int destroyedCount = 0;
                    // Unity's overloaded == reports destroyed objects as null, so each such entry
                    // counts as a destroyed geode. For example, with 3 configured geodes, the
                    // third kill opens the portal.
                    for (int i = 0; i < geodeList.Count; i++)
                    {
                        if(geodeList[i] == null)
                            destroyedCount++;
                    }
                    if (destroyedCount >= Configs.voidGeodeCount)
                    {
                        this.rng = new Xoroshiro128Plus(Run.instance.stageRng.nextUlong);
                        // Direct placement with zero distance puts the portal exactly on the fixed
                        // point, the same one the controller spawns at.
                        GameObject portal = RoR2.DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(colossusPortalCard, new DirectorPlacementRule
                        {
                            minDistance = 0f,
                            maxDistance = 0f,
                            placementMode = DirectorPlacementRule.PlacementMode.Direct,
                            position = new Vector3(-182.68f, 45.99f, 229.69f)
                        }, this.rng));
                        if (portal)
                        {
                            Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                            {
                                baseToken = "PORTAL_STORM_OPEN",
                            });
                        }
                        // Set after the attempt whether or not a portal appeared, so the spawn is
                        // tried once.
                        geodesDestroyed = true;
                    }
                }
            }
            public void SpawnGeode(Vector3 position, Vector3 rotation)
            {
                // Only the server spawns geodes, so geodeList is filled on the server alone, which
                // is where FixedUpdate counts it.
                if (NetworkServer.active)
                {
                    GameObject geode = UnityEngine.Object.Instantiate(miniGeode, position, Quaternion.Euler(rotation));
                    geode.transform.eulerAngles = rotation;
                    NetworkServer.Spawn(geode);
                    geodeList.Add(geode);
                }
            }
        }
    }
}
