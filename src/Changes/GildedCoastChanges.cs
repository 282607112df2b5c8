/*
 * Reworks the gold-coast mission around the beacons. While beacons are being lit, each newly lit
 * beacon shortens a countdown to the boss fight, with two chat warnings along the way. During the
 * fight the boss carries one armor buff stack per unlit beacon and drops gold orbs as it takes
 * damage. Each beacon that becomes Ready starts a coroutine timer that, once the boss is active,
 * sends it back to NotReady. Tether visuals link the boss to NotReady beacons. Instance fields are
 * shared across these hooks and reset when ActivateBeacons is entered. Initialize must run once to
 * install the hooks and restyle the tether prefab. A bonus chest can also be placed when the stage
 * starts.
 */
using R2API;
using RoR2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using static EntityStates.Missions.Goldshores.GoldshoresBossfight;
using static R2API.RecalculateStatsAPI;

namespace StormboundFalseSon.Changes
{
    public class GildedCoastChanges
    {
        /// <summary>
        /// Highest active-beacon count seen so far, so the timer reduction is applied only to newly
        /// lit beacons.
        /// </summary>
        public int currentBeacons = 0;
        /// <summary>
        /// Counts beacon timers that ran out. A fight with zero resets fires the one-cycle kill
        /// event.
        /// </summary>
        public int totalBeaconResets = 0;
        /// <summary>
        /// Progress from 0 to 3 through the two warnings and the spawn message, so that each one is
        /// sent once and in order.
        /// </summary>
        public int messagesSent = 0;
        public float messageThreshold1;
        public float messageThreshold2;

        /// <summary>
        /// Seconds into ActivateBeacons at which the fight starts. It is reloaded from config on
        /// entry and shortened for each lit beacon.
        /// </summary>
        public static float aurelioniteSpawnTimer = 150f;
        /// <summary>
        /// Mirrors hasSpawnedBoss each server tick. Beacon timers wait on it before counting down.
        /// </summary>
        public static bool bossActive = false;
        public static bool geodesPaused;
        /// <summary>
        /// A meter drained by damage and by time. When it reaches zero or less, a hit drops one orb
        /// and the meter is refilled to 1.
        /// </summary>
        public float auriGoldDrop = 0f;
        /// <summary>
        /// Seconds left for each charged beacon, in the order the beacons became Ready. Entries are
        /// only cleared when ActivateBeacons is entered.
        /// </summary>
        public List<int> timers = new List<int>();
        /// <summary>
        /// Set whenever beaconTransforms changes, and cleared when the boss update pushes the new
        /// list to the tether component.
        /// </summary>
        public bool updateTethers = false;
        public List<Transform> beaconTransforms = new List<Transform>();
        public TetherVfxOrigin tetherVfxOrigin;
        /// <summary>
        /// Reads the base state's private static event through reflection, so the server hook can
        /// raise it.
        /// </summary>
        private static readonly FieldInfo onOneCycleGoldTitanKillDelegate =
            typeof(EntityStates.Missions.Goldshores.GoldshoresBossfight)
            .GetField("onOneCycleGoldTitanKill", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// A renamed copy of the siphon tether, so that restyling it leaves the original prefab
        /// untouched.
        /// </summary>
        public static GameObject tether = PrefabAPI.InstantiateClone(
            Addressables.LoadAssetAsync<GameObject>(
                RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2.GoldSiphonTetherVFX_prefab)
            .WaitForCompletion(),
            "StormboundGoldTether");

        /// <summary>
        /// The third argument asks for the chest copy to be registered for networking, so it can be
        /// server-spawned.
        /// </summary>
        public static GameObject largeChest = PrefabAPI.InstantiateClone(
            Addressables.LoadAssetAsync<GameObject>(
                RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Chest2.Chest2_prefab)
            .WaitForCompletion(),
            "StormboundCoastChest", true);
        public void Initialize()
        {
            //Modify tether to be less visually intrusive
            LineRenderer lineRenderer = tether.GetComponent<LineRenderer>();
             // Drops both ends of the line to 20% opacity and halves its width.
             if (lineRenderer != null)
             {
                Color startColor = lineRenderer.startColor;
                startColor.a = 0.2f; 
                lineRenderer.startColor = startColor;
                Color endColor = lineRenderer.endColor;
                endColor.a = 0.2f;
                lineRenderer.endColor = endColor;
                lineRenderer.widthMultiplier *= 0.5f;
             }
            BezierCurveLine tetherWind = tether.GetComponent<BezierCurveLine>();
            if (tetherWind != null) 
            {
                tetherWind.windFrequency = new Vector3(0.1f, 0.1f, 0.1f);
            }

            // Every hook is added here, so calling Initialize twice would run each handler twice.
            RecalculateStatsAPI.GetStatCoefficients += OnRecalcAuriStats;
            GlobalEventManager.onServerDamageDealt += OnAuriDamageDealt;
            On.EntityStates.Missions.Goldshores.ActivateBeacons.OnEnter += OnActivateBeaconsEnter;
            On.EntityStates.Missions.Goldshores.ActivateBeacons.FixedUpdate += OnActivateBeaconsUpdate;
            // Shortens the wait before the boss spawns to 1.5 seconds, which the server hook below
            // checks against.
            EntityStates.Missions.Goldshores.GoldshoresBossfight.transitionDuration = 1.5f;
            On.EntityStates.Missions.Goldshores.GoldshoresBossfight.FixedUpdate += OnGoldshoresBossUpdate;
            On.EntityStates.Missions.Goldshores.GoldshoresBossfight.ServerFixedUpdate += OnGoldshoresBossServerUpdate;
            On.EntityStates.Missions.Goldshores.GoldshoresBossfight.SpawnBoss += OnGoldshoresBossSpawn;
            On.EntityStates.Missions.Goldshores.GoldshoresBossfight.SetBossImmunity += OnGoldshoresBossImmunity;
            On.EntityStates.Interactables.GoldBeacon.Ready.OnEnter += OnGoldBeaconReadyEnter;
            On.EntityStates.Interactables.GoldBeacon.NotReady.OnEnter += OnGoldBeaconNotReadyEnter;

            Stage.onStageStartGlobal += OnStageStart;
        }
        private void OnRecalcAuriStats(CharacterBody sender, StatHookEventArgs args)
        {
            if (sender != null)
            {
                int beaconBuffCount = sender.GetBuffCount(Main.AuriArmorBuff.buffIndex);
                if (beaconBuffCount > 0)
                {
                    // Armor grows with stacks. For example, with base 20 and 10 per beacon, 3
                    // stacks give 20 + 30 = 50 armor.
                    args.armorAdd += Configs.coastBaseArmor + Configs.coastBeaconArmor * beaconBuffCount;
                }
            }
        }
        private void OnAuriDamageDealt(DamageReport report)
        {
            HealthComponent victim = report.victim;
            CharacterBody attackerBody = report.attackerBody;

            if (victim != null && victim.body != null && victim.transform != null && victim.body.HasBuff(Main.AuriArmorBuff.buffIndex))
            {

                // Drain equals the hit's share of full combined health times (5 + 2.5 per stack).
                // For example, a hit for 10% of health with 2 stacks drains 0.1 × 10 = 1, times
                // coastGoldMult.
                float goldDropped = report.damageInfo.damage / victim.fullCombinedHealth * (5f + 2.5f * victim.body.GetBuffCount(Main.AuriArmorBuff.buffIndex));
                auriGoldDrop -= goldDropped * Configs.coastGoldMult;

                if (auriGoldDrop <= 0f)
                {
                    // The meter is refilled to 1 rather than topped up, so any overshoot is
                    // discarded and a single hit drops at most one orb.
                    auriGoldDrop = 1f;
                    float radius = report.victim.body.radius;
                    Vector3 dropPosition = report.victim.transform.position;
                    // Only x and z come from the sphere offset scaled by the body radius plus 1,
                    // which rings the orb around the body. Height gets its own random jitter of up
                    // to 2 units.
                    Vector3 randomOffset = UnityEngine.Random.onUnitSphere * (radius + 1f);
                    dropPosition.x += randomOffset.x;
                    dropPosition.y += UnityEngine.Random.Range(2f, -2f);
                    dropPosition.z += randomOffset.z;

                    GameObject goldOrb = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/BonusMoneyPack"), dropPosition, UnityEngine.Random.rotation);

                    TeamFilter teamFilter = goldOrb.GetComponent<TeamFilter>();
                    if (teamFilter)
                    {
                        // Tags the orb with the attacker's team.
                        teamFilter.teamIndex = report.attackerTeamIndex;
                    }

                    MoneyPickup moneyPickup = goldOrb.GetComponentInChildren<MoneyPickup>();
                    if (moneyPickup)
                    {
                        moneyPickup.baseGoldReward = 10;
                    }
                    // This handler runs from the server damage event, so the orb is spawned by the
                    // server.
                    NetworkServer.Spawn(goldOrb);
                }
            }
        }
        private void OnActivateBeaconsEnter(On.EntityStates.Missions.Goldshores.ActivateBeacons.orig_OnEnter orig, EntityStates.Missions.Goldshores.ActivateBeacons self)
        {
            bossActive = false;
            aurelioniteSpawnTimer = Configs.coastSpawnTimer;
            // Warnings fall at one third and two thirds of the timer. For example, a 150 s timer
            // gives warnings at 50 s and 100 s.
            messageThreshold1 = aurelioniteSpawnTimer / 3f;
            messageThreshold2 = aurelioniteSpawnTimer / 1.5f;

            currentBeacons = 0;
            totalBeaconResets = 0;
            messagesSent = 0;
            timers.Clear();
            beaconTransforms.Clear();
            // All per-attempt state is reset before the original OnEnter runs.
            orig(self);
        }
        private void OnActivateBeaconsUpdate(On.EntityStates.Missions.Goldshores.ActivateBeacons.orig_FixedUpdate orig, EntityStates.Missions.Goldshores.ActivateBeacons self)
        {
            // The original update is not called, so this hook advances fixedAge itself and decides
            // when the fight begins.
            self.fixedAge += self.GetDeltaTime();

            if (NetworkServer.active && GoldshoresMissionController.instance)
            {
                if (currentBeacons < GoldshoresMissionController.instance.beaconsActive)
                {
                    // The timer and both thresholds drop together. For example, going from 1 to 3
                    // active beacons with a reduction of 10 subtracts 20 from each. A drop in
                    // active beacons adds no time back.
                    float spawnReduction = (GoldshoresMissionController.instance.beaconsActive - currentBeacons) * Configs.coastSpawnReduction;
                    aurelioniteSpawnTimer -= spawnReduction;
                    messageThreshold1 -= spawnReduction;
                    messageThreshold2 -= spawnReduction;
                    currentBeacons = GoldshoresMissionController.instance.beaconsActive;
                }

                if (self.fixedAge >= messageThreshold1 && messagesSent <= 0)
                {
                    messagesSent = 1;
                    Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                    {
                        baseToken = "STORMBOUND_GOLDSHORES_BOSS_WARNING1",
                    });
                }
                if (self.fixedAge >= messageThreshold2 && messagesSent <= 1)
                {
                    messagesSent = 2;
                    Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                    {
                        baseToken = "STORMBOUND_GOLDSHORES_BOSS_WARNING2",
                    });
                }
                if (self.fixedAge >= aurelioniteSpawnTimer)
                {
                    // The next state is requested on every tick past the timer until the
                    // transition happens. The messagesSent guard keeps the spawn message to one.
                    self.outer.SetNextState(new EntityStates.Missions.Goldshores.GoldshoresBossfight());
                    if (messagesSent <= 2)
                    {
                        messagesSent = 3;
                        Chat.SendBroadcastChat(new Chat.SimpleChatMessage
                        {
                            baseToken = "STORMBOUND_GOLDSHORES_BOSS_SPAWN",
                        });
                    }
                }
            }
        }
        private void OnGoldshoresBossEnter(On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_OnEnter orig, EntityStates.Missions.Goldshores.GoldshoresBossfight self)
        {
            orig(self);
        }
        private void OnGoldshoresBossUpdate(On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_FixedUpdate orig, EntityStates.Missions.Goldshores.GoldshoresBossfight self)
        {
            orig(self);
            // Runs on every instance, with no server check, so each one attaches the tether
            // visuals locally.
            if (self.scriptedCombatEncounter)
            {
                foreach (CharacterMaster characterMaster in self.scriptedCombatEncounter.combatSquad.readOnlyMembersList)
                {
                    var bodyInstanceObject = characterMaster.bodyInstanceObject;
                    if (bodyInstanceObject)
                    {
                        // Unity's overloaded null check also counts a destroyed component as null,
                        // so a new boss body gets a fresh tether origin.
                        if (tetherVfxOrigin == null)
                        {
                            tetherVfxOrigin = bodyInstanceObject.AddComponent<TetherVfxOrigin>();
                            tetherVfxOrigin.tetherPrefab = tether;
                            tetherVfxOrigin.SetTransform(bodyInstanceObject.GetComponent<CharacterBody>().coreTransform);
                        }
                        if (tetherVfxOrigin != null && updateTethers == true)
                        {
                            // The flag is cleared first, so a beacon change made later triggers
                            // another refresh.
                            updateTethers = false;
                            tetherVfxOrigin.SetTetheredTransforms(beaconTransforms);
                        }
                    }
                }
            }
        }
        private void OnGoldshoresBossServerUpdate(On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_ServerFixedUpdate orig, EntityStates.Missions.Goldshores.GoldshoresBossfight self)
        {
            // Replaces the original server update. Once the transition time has passed, it ends
            // the transition and spawns the boss once. After that it waits for an empty squad, at
            // least 3 s past the transition, before moving to Exit.
            if (self.fixedAge >= EntityStates.Missions.Goldshores.GoldshoresBossfight.transitionDuration)
            {
                self.missionController.ExitTransitionIntoBossfight();
                if (!self.hasSpawnedBoss)
                {
                    self.SpawnBoss();
                }
                else
                {
                    if (self.scriptedCombatEncounter.combatSquad.readOnlyMembersList.Count == 0 && self.fixedAge >= EntityStates.Missions.Goldshores.GoldshoresBossfight.transitionDuration + 3f)
                    {
                        self.outer.SetNextState(new EntityStates.Missions.Goldshores.Exit());
                        if(totalBeaconResets <= 0)
                        {
                            // The kill event is raised only when no beacon timer ever ran out.
                            if (onOneCycleGoldTitanKillDelegate.GetValue(null) is Action action)
                            {
                                action();
                            }
                        }
                        return;
                    }
                    else
                    {
                        // Drains the meter over time by 1/(2 + active beacons) per second. For
                        // example, 2 active beacons and a multiplier of 1 give 0.25 per second.
                        // Time alone spawns no orb; it only brings the next hit's drop closer.
                        this.auriGoldDrop -= self.GetDeltaTime() / (2f + self.missionController.beaconsActive) * Configs.coastGoldMult;
                    }
                }
            }
            // Once this turns true, beacon coroutines waiting in GoldBeaconTimer start counting
            // down.
            bossActive = self.hasSpawnedBoss;
            if (self.scriptedCombatEncounter && self.missionController)
            {
                this.UpdateBossBuffCount(self.scriptedCombatEncounter, self.missionController);
            }
        }
        public void UpdateBossBuffCount(ScriptedCombatEncounter combatEncounter, GoldshoresMissionController missionController)
        {
            foreach (CharacterMaster characterMaster in combatEncounter.combatSquad.readOnlyMembersList)
            {
                CharacterBody characterBody = characterMaster.GetBody();
                // Stacks equal the unlit beacons. For example, 4 beacons with 1 active gives 3
                // stacks, and all lit gives 0, which removes the armor bonus.
                int buffCount = missionController.beaconCount - missionController.beaconsActive;
                if (characterBody)
                {
                    characterBody.SetBuffCount(Main.AuriArmorBuff.buffIndex, buffCount);
                }
            }
        }
        private void OnGoldshoresBossSpawn(On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_SpawnBoss orig, EntityStates.Missions.Goldshores.GoldshoresBossfight self)
        {
            orig(self);
        }
        private void OnGoldshoresBossImmunity(On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_SetBossImmunity orig, EntityStates.Missions.Goldshores.GoldshoresBossfight self, bool newBossImmunity)
        {
        }
        private void OnGoldBeaconNotReadyEnter(On.EntityStates.Interactables.GoldBeacon.NotReady.orig_OnEnter orig, EntityStates.Interactables.GoldBeacon.NotReady self)
        {
            orig(self);
            // The beacon is added to the tether list whenever it enters NotReady, both at first
            // and after its timer runs out.
            beaconTransforms.Add(self.transform);
            updateTethers = true;
        }
        private void OnGoldBeaconReadyEnter(On.EntityStates.Interactables.GoldBeacon.Ready.orig_OnEnter orig, EntityStates.Interactables.GoldBeacon.Ready self)
        {
            orig(self);
            // The coroutine runs on the beacon's state machine component, so it stops if that
            // object is destroyed or disabled.
            self.outer.StartCoroutine(GoldBeaconTimer(self));
        }
        public IEnumerator GoldBeaconTimer(EntityStates.Interactables.GoldBeacon.Ready self)
        {
            beaconTransforms.Remove(self.transform);
            updateTethers = true;
            // index is the slot the new timer will take. Every running timer is extended but
            // capped. For example, with a cap of 60 and an extension of 20, 50 becomes 60 and 30
            // becomes 50.
            int index = timers.Count;
            for (int i = 0; i < index; i++)
            {
                if (timers[i] > 0)
                {
                    timers[i] = Math.Min(Configs.coastBeaconTimer, (timers[i] + Configs.coastBeaconExtension));
                }
            }

            // The new timer starts at the configured extinguish time and only counts down once
            // the boss is active.
            timers.Add(Configs.coastBeaconTimer);
            if (!bossActive)
            {
                yield return new WaitUntil(() => bossActive == true);
            }
            // Counts down once per second, while later charges may extend this slot.
            while (timers[index] > 0)
            {
                yield return new WaitForSeconds(1f);
                timers[index]--;
            }

            // The expired beacon goes back to NotReady, which puts it back on the tether list.
            totalBeaconResets++;
            self.outer.SetNextState(new EntityStates.Interactables.GoldBeacon.NotReady());
        }
        public void OnStageStart(Stage stage)
        {
            if (largeChest.TryGetComponent<PurchaseInteraction>(out var purchase))
            {
                // Set on the prefab at each stage start, so every spawned copy scales its cost
                // with difficulty.
                purchase.automaticallyScaleCostWithDifficulty = true;
            }
            string stageBaseName = stage.sceneDef.cachedName;

            if (stageBaseName == "goldshores" && Configs.coastBonusChest)
            {
                // Fixed spot on the gold beach for the extra chest, spawned on every visit to that
                // stage while the bonus chest is on.
                Vector3 pos = new Vector3(76.39f, -10.300f, -111.200f);
                Vector3 rot = Vector3.zero;

                SpawnChest(largeChest, pos, rot);
            }
        }
        public void SpawnChest(GameObject prefab, Vector3 position, Vector3 rotation)
        {
            // Runs only on the server, so clients do not create their own chests.
            if (NetworkServer.active)
            {
                GameObject chest = UnityEngine.Object.Instantiate(prefab, position, Quaternion.Euler(rotation));
                chest.transform.eulerAngles = rotation;
                NetworkServer.Spawn(chest);
            }
        }

    }

}
