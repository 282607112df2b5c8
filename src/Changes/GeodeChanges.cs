/*
 * Reworks the geodes of the Meridian event fight. At event start and in phase 1 the server spawns
 * up to three geodes from the game's geode prefab at fixed positions, and after a short delay it
 * removes the event's own arena and inner-ring geodes. Geodes built from the prefab carry a
 * GeodeHalcyoniteController. Interaction and inert-state hooks feed a shared counter and last-used
 * number into the GeodeHalcyoniteMainController placed on the event object. The static geodeMax
 * moves through 3, 2 and 4 as the event reaches start, phase 3 and cleared, and the counter drops
 * to 0 when the tracked halcyonite dies. IL patches remove the game's own hiding of arena geodes
 * and, when configured, make shattering grant timed regen and speed buffs, whose stats are applied
 * on stat recalculation.
 */
using Mono.Cecil.Cil;
using MonoMod.Cil;
using R2API;
using RoR2;
using RoR2.Networking;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using static R2API.RecalculateStatsAPI;

namespace StormboundFalseSon.Changes
{
    public class GeodeChanges
    {
        /// <summary>
        /// Loaded synchronously when the class is first touched, so the prefab is ready before
        /// Initialize adds a component to it.
        /// </summary>
        public static GameObject geodePrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2.Geode_prefab).WaitForCompletion();
        /// <summary>
        /// Static handles to the spawned geodes; only the server assigns them, so on clients they
        /// stay null. Because Unity's == reports destroyed objects as null, a geode lost with its
        /// scene is spawned again on the next event start.
        /// </summary>
        public static GameObject geode1, geode2, geode3, geode4;

        /// <summary>
        /// Replaced on every event Start; the hooks below share this single instance.
        /// </summary>
        public static GeodeHalcyoniteMainController geodeMain;

        public void Initialize()
        {
            // Must run before any geode is instantiated from the prefab, since the spawn code
            // relies on GetComponent finding the controller on each new instance.
            geodePrefab.AddComponent<GeodeHalcyoniteController>();
            On.RoR2.MeridianEventTriggerInteraction.HandleFSBFPhase1State += OnPhase1State;
            On.RoR2.MeridianEventTriggerInteraction.HandleFSBFPhase3State += OnPhase3State;
            On.RoR2.MeridianEventTriggerInteraction.HandleMeridianEventClearedState += OnClearedState;
            On.RoR2.MeridianEventTriggerInteraction.Start += OnMeridianStart;
            On.RoR2.MeridianEventTriggerInteraction.SpawnOuterGeodes += OnMeridianSpawnGeodes;
            On.RoR2.GeodeController.OnInteractionBegin += OnGeodeInteract;
            On.EntityStates.Geode.GeodeInert.FixedUpdate += OnGeodeUpdate;
            
            if (Configs.geodeBuffs)
            {
                // Checked once here, so changing the setting later has no effect until the hooks
                // are installed again.
                IL.EntityStates.Geode.GeodeShatter.HandleCleanseNearbyPlayers += IL_GeodeShatter;
            }

            GlobalEventManager.onCharacterDeathGlobal += OnHalcDeath;

            RecalculateStatsAPI.GetStatCoefficients += OnRecalcGeodeStats;
            
            IL.RoR2.MeridianEventTriggerInteraction.OnMiddleRingStartFalling += IL_MiddleRingFalling;
            IL.RoR2.MeridianEventTriggerInteraction.OnOuterRingStartFalling += IL_OuterRingFalling;
            IL.RoR2.MeridianEventTriggerInteraction.HandleEventClearedFX += IL_EventClearedFX;
        }

        private void OnMeridianStart(On.RoR2.MeridianEventTriggerInteraction.orig_Start orig, MeridianEventTriggerInteraction self)
        {
            orig.Invoke(self);
            // Three geodes can be live from the start: the two spawned here plus geode3 added in
            // phase 1.
            GeodeHalcyoniteMainController.geodeMax = 3;


            // The event's own geodes are destroyed five seconds after Start through the coroutine
            // below.
            self.StartCoroutine(RemoveGeodesWithDelay(self, 5f));

            geodeMain = self.gameObject.AddComponent<GeodeHalcyoniteMainController>();
            geodeMain.meridianEvent = self;
            // The counter starts from zero for each new event object.
            geodeMain.geodeNumber = 0;

            // Only the height follows the arena center, 0.8 below it; x and z are fixed world
            // coordinates for this arena.
            Vector3 pos = self.arenaCenter.transform.position;
            if (geode1 == null)
            {
                if (NetworkServer.active)
                {
                    Vector3 spawnpos = new Vector3(
                        170f, 
                        pos.y - 0.8f, 
                        -108.2f);
                    geode1 = GameObject.Instantiate(geodePrefab, spawnpos, Quaternion.identity);
                    NetworkServer.Spawn(geode1);

                    GeodeHalcyoniteController geodeController = geode1.GetComponent<GeodeHalcyoniteController>();

                    // Sets the synced field and also calls UpdateNum with the same value, so the
                    // number is in place on the server at once as well as being sent to clients.
                    geodeController.Networknum = 1;
                    geodeController.UpdateNum(1);
                }

                // Runs apart from the server check; on a client geode1 is still null here, so only
                // the server links tethers and registers the geode with geodeMain.
                if (geode1 != null)
                {
                    GeodeHalcyoniteController geodeController = geode1.GetComponent<GeodeHalcyoniteController>();
                    geodeController.AddTetherOrigin();
                    geodeMain.geode1 = geodeController;
                }
            }

            if (geode2 == null)
            {
                if (NetworkServer.active)
                {
                    Vector3 spawnpos = new Vector3(
                        53.6f,
                        pos.y - 0.8f,
                        -150.75f);
                    geode2 = GameObject.Instantiate(geodePrefab, spawnpos, Quaternion.identity);
                    NetworkServer.Spawn(geode2);

                    GeodeHalcyoniteController geodeController = geode2.GetComponent<GeodeHalcyoniteController>();

                    geodeController.Networknum = 2;
                    geodeController.UpdateNum(2);
                }

                if (geode2 != null)
                {
                    GeodeHalcyoniteController geodeController = geode2.GetComponent<GeodeHalcyoniteController>();
                    geodeController.AddTetherOrigin();
                    geodeMain.geode2 = geodeController;
                }
            }
        }

        /// <summary>
        /// Replaces the game's outer-geode spawning: orig is never invoked, so state and spawnDelay
        /// are ignored. Instead the server clears the event's geodes one second later.
        /// </summary>
        private void OnMeridianSpawnGeodes(On.RoR2.MeridianEventTriggerInteraction.orig_SpawnOuterGeodes orig, MeridianEventTriggerInteraction self, bool state, float spawnDelay = 0.0f)
        {
            if (NetworkServer.active)
            {
                self.StartCoroutine(RemoveGeodesWithDelay(self, 1f));
            }
        }

        /// <summary>
        /// Runs as a coroutine on the event object, so Unity stops it if that object is destroyed
        /// or disabled before the delay ends. Objects are destroyed through NetworkServer so that
        /// clients lose them as well.
        /// </summary>
        private IEnumerator RemoveGeodesWithDelay(MeridianEventTriggerInteraction self, float delay)
        {
            yield return new WaitForSeconds(delay);
            NetworkServer.Destroy(self.arenaGeode1);
            NetworkServer.Destroy(self.arenaGeode2);
            NetworkServer.Destroy(self.arenaGeode3);
            NetworkServer.Destroy(self.arenaGeode4);

            // The inner-ring geodes are not held in fields, so they are found by name, and each is
            // destroyed only if present.
            GameObject arenaGeode5 = GameObject.Find("GeodeInnerRing5");
            if (arenaGeode5 != null)
            {
                NetworkServer.Destroy(arenaGeode5);
            }

            GameObject arenaGeode4 = GameObject.Find("GeodeInnerRing4");
            if (arenaGeode4 != null)
            {
                NetworkServer.Destroy(arenaGeode4);
            }

            GameObject arenaGeode3 = GameObject.Find("GeodeInnerRing3");
            if (arenaGeode3 != null)
            {
                NetworkServer.Destroy(arenaGeode3);
            }

            GameObject arenaGeode2 = GameObject.Find("GeodeInnerRing2");
            if (arenaGeode2 != null)
            {
                NetworkServer.Destroy(arenaGeode2);
            }

            GameObject arenaGeode1 = GameObject.Find("GeodeInnerRing1");
            if (arenaGeode1 != null)
            {
                NetworkServer.Destroy(arenaGeode1);
            }
        }

        /// <summary>
        /// Adds the third geode after the game's phase-1 handling has run, using the same spawn and
        /// registration steps as event start.
        /// </summary>
        private void OnPhase1State(On.RoR2.MeridianEventTriggerInteraction.orig_HandleFSBFPhase1State orig, MeridianEventTriggerInteraction self)
        {
            orig.Invoke(self);

            Vector3 pos = self.arenaCenter.transform.position;
            if (geode3 == null)
            {
                if (NetworkServer.active)
                {
                    Vector3 spawnpos = new Vector3(
                        65.5f,
                        pos.y - 0.8f,
                        -33.56f);
                    geode3 = GameObject.Instantiate(geodePrefab, spawnpos, Quaternion.identity);
                    NetworkServer.Spawn(geode3);

                    GeodeHalcyoniteController geodeController = geode3.GetComponent<GeodeHalcyoniteController>();

                    geodeController.Networknum = 3;
                    geodeController.UpdateNum(3);
                }

                if (geode3 != null)
                {
                    GeodeHalcyoniteController geodeController = geode3.GetComponent<GeodeHalcyoniteController>();
                    geodeController.AddTetherOrigin();
                    geodeMain.geode3 = geodeController;
                }
            }
        }

        private void OnPhase3State(On.RoR2.MeridianEventTriggerInteraction.orig_HandleFSBFPhase3State orig, MeridianEventTriggerInteraction self)
        {
            orig.Invoke(self);

            // Only the server spawns geode3, so on a client the field is empty.
            if (geode3 != null)
            {
                GeodeHalcyoniteController geodeController3 = geode3.GetComponent<GeodeHalcyoniteController>();

                // An inactive geode3 has already been counted, or never became active. Unless the
                // halcyonite is out, its share is taken back. Example: after geode1 and geode3 are
                // used, geodeNumber is 2, and it drops to 1 as geode3 is hidden.
                if (geodeController3 != null && !geodeController3.geodeActive && !geodeMain.halcSpawned)
                {
                    geodeMain.geodeNumber--;
                }
                geode3.SetActive(false);
            }

            // With geode3 hidden, only two geodes are left to count toward the limit.
            GeodeHalcyoniteMainController.geodeMax = 2;
        }

        private void OnClearedState(On.RoR2.MeridianEventTriggerInteraction.orig_HandleMeridianEventClearedState orig, MeridianEventTriggerInteraction self)
        {
            orig.Invoke(self);

            // The two geodes spawned at start are hidden, not destroyed, once the event is
            // cleared. Only the server holds them.
            if (geode1 != null)
            {
                geode1.SetActive(false);
            }
            if (geode2 != null)
            {
                geode2.SetActive(false);
            }

            // At clear the limit becomes 4.
            GeodeHalcyoniteMainController.geodeMax = 4;

            if (geodeMain.halcBody != null
                    && geodeMain.halcBody.healthComponent != null)
            {
                // Kills the tracked halcyonite so that it does not outlive the cleared event.
                geodeMain.halcBody.healthComponent.Suicide(null, null, default);
            }
        }

        /// <summary>
        /// For geodes with a nonzero num, the game's inert FixedUpdate is replaced entirely.
        /// fixedAge is advanced by hand, and the controller's flags drive the state changes. Geodes
        /// with num 0 or without the controller keep the game's behaviour.
        /// </summary>
        private void OnGeodeUpdate(On.EntityStates.Geode.GeodeInert.orig_FixedUpdate orig, EntityStates.Geode.GeodeInert self)
        {
            if (self.gameObject != null && self.gameObject.TryGetComponent(out GeodeHalcyoniteController controller) && controller.num > 0)
            {
                self.fixedAge += self.GetDeltaTime();
                // A geode that should not regenerate is removed outright instead of waiting in the
                // inert state.
                if (!self.geodeController.ShouldRegenerate)
                {
                    EntityStates.EntityState.Destroy(self.gameObject);
                }

                // Counts each active period only once: clearing geodeActive stops this branch from
                // running again on later ticks.
                if (controller.geodeActive)
                {
                    controller.NetworkgeodeActive = false;
                    geodeMain.lastGeode = controller.num;
                    geodeMain.geodeNumber++;
                }
                else if (!controller.geodeActive && controller.regenerating)
                {
                    // A pending regeneration is consumed and the geode is made active again before
                    // it moves to the regenerate state, so its next use is counted.
                    controller.Networkregenerating = false;
                    controller.NetworkgeodeActive = true;
                    self.outer.SetNextState(new EntityStates.Geode.GeodeRegenerate());
                }
            }
            else
            {
                orig.Invoke(self);
            }
        }

        private void OnGeodeEnter(On.EntityStates.Geode.GeodeInert.orig_OnEnter orig, EntityStates.Geode.GeodeInert self)
        {
            orig.Invoke(self);

            if (self.gameObject != null && self.gameObject.TryGetComponent(out GeodeHalcyoniteController controller))
            {
                if (controller.geodeActive)
                {
                    controller.NetworkgeodeActive = false;
                    geodeMain.lastGeode = controller.num;
                    geodeMain.geodeNumber++;
                }
            }
        }

        /// <summary>
        /// Counting happens before orig runs. Only an active geode adds one to geodeNumber and
        /// becomes lastGeode, so repeated interactions with a used geode do not count twice.
        /// </summary>
        private void OnGeodeInteract(On.RoR2.GeodeController.orig_OnInteractionBegin orig, GeodeController self, Interactor activator)
        {
            if (self.gameObject != null && self.gameObject.TryGetComponent(out GeodeHalcyoniteController controller))
            {
                if (controller.geodeActive)
                {
                    controller.NetworkgeodeActive = false;
                    geodeMain.lastGeode = controller.num;
                    geodeMain.geodeNumber++;
                }
            }
            orig.Invoke(self, activator);
        }

        /// <summary>
        /// Resets the counter when the victim carries a StormboundHalcyonite or is the body tracked
        /// by geodeMain; other deaths leave it unchanged. Nothing happens before any event has set
        /// geodeMain.
        /// </summary>
        private void OnHalcDeath(DamageReport report)
        {
            GameObject victimObject = report.victim.body.gameObject;

            if (victimObject != null && geodeMain != null)
            {
                StormboundHalcyonite hal = victimObject.GetComponent<StormboundHalcyonite>();
                if (hal != null)
                {
                    geodeMain.geodeNumber = 0;
                    Log.Message("Dieded..... ):");
                }
                else if (report.victim.body == geodeMain.halcBody)
                {
                    geodeMain.geodeNumber = 0;
                    Log.Message("Diedededeed..... ):");
                }
            }
        }
        public void IL_GeodeShatter(ILContext il)
        {
            ILCursor c = new ILCursor(il);
            MoveType moveTypeNext = MoveType.After;
            int bodyIndex = -1;
            // The first match finds the local that holds the HealthComponent's body. Its index is
            // kept for loading that body and for anchoring the second match.
            if (c.TryGotoNext(moveTypeNext,
                x => x.MatchLdfld(typeof(HealthComponent), "body"),
                x => x.MatchStloc(out bodyIndex)
                ))
            {
                int flagIndex = -1;
                int otherFlagIndex = -1;
                if (c.TryGotoNext(moveTypeNext,
                    x => x.MatchLdcI4(0),
                    x => x.MatchStloc(out flagIndex),
                    x => x.MatchLdcI4(0),
                    x => x.MatchStloc(out otherFlagIndex),
                    x => x.MatchLdloc(bodyIndex),
                    x => x.MatchLdsfld(typeof(RoR2.DLC2Content.Buffs), "DisableAllSkills")
                    ))
                {
                    // The cursor sits after the DisableAllSkills load. Stepping back two puts it
                    // just after both locals are stored as 0, so the emitted code overwrites the
                    // first of them with the delegate's result.
                    c.Index -= 2;
                    c.Emit(OpCodes.Ldarg_0);
                    c.Emit(OpCodes.Ldloc, bodyIndex);
                    c.EmitDelegate<Func<EntityStates.Geode.GeodeShatter, CharacterBody, bool>>((self, body) =>
                    {
                        // Example with a speed duration of 5 and a regen duration of 3: at
                        // fixedAge 4 the check fails because 4 < 5, so buffs may still be given;
                        // at fixedAge 6 both limits are passed and false is returned.
                        if (self.fixedAge >= Configs.geodeSpeedDuration
                              && self.fixedAge >= Configs.geodeRegenDuration)
                        {
                            return false;
                        }
                        else if (!body.HasBuff(Main.GeodeRegenBuff) && !body.HasBuff(Main.GeodeSpeedBuff))
                        {
                            body.AddTimedBuff(Main.GeodeRegenBuff, Configs.geodeRegenDuration);
                            body.AddTimedBuff(Main.GeodeSpeedBuff, Configs.geodeSpeedDuration);
                            return true;
                        }

                        return false;
                    });
                    c.Emit(OpCodes.Stloc, flagIndex);
                }
                else
                {
                    // When either match fails the method is left unchanged and only an error is
                    // logged.
                    Log.Error(il.Method.Name + " Hook 2 failed!");
                }
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }

        private void OnRecalcGeodeStats(CharacterBody sender, StatHookEventArgs args)
        {
            if (sender != null && sender.healthComponent != null)
            {
                if (sender.HasBuff(Main.GeodeRegenBuff))
                {
                    // Flat regen scales with maximum health. Example: 500 full health at an amount
                    // of 0.02 adds 10 to base regen.
                    float buff = sender.healthComponent.fullHealth
                        * Configs.geodeRegenAmount;

                    args.baseRegenAdd += buff;
                }

                if (sender.HasBuff(Main.GeodeSpeedBuff))
                {
                    // Added to the move-speed multiplier; for example, 0.3 gives 30% more speed.
                    args.moveSpeedMultAdd += Configs.geodeSpeedMult;
                }
            }
        }

        public void IL_MiddleRingFalling(ILContext il)
        {
            ILCursor c = new ILCursor(il);
            MoveType moveTypeNext = MoveType.After;

            if (c.TryGotoNext(moveTypeNext,
                x => x.MatchLdarg(0),
                x => x.MatchLdfld(typeof(MeridianEventTriggerInteraction), "arenaGeode4"),
                x => x.MatchLdcI4(0),
                x => x.MatchCallvirt(typeof(GameObject), "SetActive")))
            {
                // After a match with MoveType.After the cursor stands past the four matched
                // instructions. Stepping back four and removing four deletes the call that hides
                // arenaGeode4 while leaving the stack balanced, because SetActive returns nothing.
                c.Index -= 4;
                c.RemoveRange(4);
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }

        public void IL_OuterRingFalling(ILContext il)
        {
            ILCursor c = new ILCursor(il);
            MoveType moveTypeNext = MoveType.After;

            if (c.TryGotoNext(moveTypeNext,
                x => x.MatchLdarg(0),
                x => x.MatchLdfld(typeof(MeridianEventTriggerInteraction), "arenaGeode3"),
                x => x.MatchLdcI4(0),
                x => x.MatchCallvirt(typeof(GameObject), "SetActive")))
            {
                // Same removal as for the middle ring, aimed here at the call that hides
                // arenaGeode3.
                c.Index -= 4;
                c.RemoveRange(4);
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }

        public void IL_EventClearedFX(ILContext il)
        {
            ILCursor c = new ILCursor(il);
            MoveType moveTypeNext = MoveType.After;
            if (c.TryGotoNext(moveTypeNext,
                x => x.MatchLdarg(0),
                x => x.MatchLdfld(typeof(MeridianEventTriggerInteraction), "arenaGeode1"),
                x => x.MatchLdcI4(0),
                x => x.MatchCallvirt(typeof(GameObject), "SetActive"),
                x => x.MatchLdarg(0),
                x => x.MatchLdfld(typeof(MeridianEventTriggerInteraction), "arenaGeode2"),
                x => x.MatchLdcI4(0),
                x => x.MatchCallvirt(typeof(GameObject), "SetActive")))
            {
                // Eight instructions, two full SetActive(false) calls, are removed, so clearing
                // the event no longer hides arenaGeode1 and arenaGeode2.
                c.Index -= 8;
                c.RemoveRange(8);
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }
    }
}
