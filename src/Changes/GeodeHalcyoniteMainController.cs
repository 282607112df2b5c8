/*
 * Runs the guardian encounter for a set of geodes. FixedUpdate watches geodeNumber, which this
 * class only clamps and never raises. Once the count reaches geodeMax, SpawnHalcyonite places a
 * Halcyonite on the Void team near a point chosen by lastGeode and tethers the geode controllers
 * to it; in hard mode it also adds two golems. OnHalcSpawn and OnGolemSpawn then fill their
 * inventories. When geodeNumber falls back to 0 after a spawn, RegenerateGeodes flags the spent
 * geodes for regeneration. While enabled, the class also hooks CharacterModel.Start to enlarge any
 * body carrying StormboundHalcyonite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using RoR2;
using RoR2BepInExPack;
using RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Changes
{
    public class GeodeHalcyoniteMainController : NetworkBehaviour
    {
        /// <summary>
        /// Count that FixedUpdate compares against geodeMax; negative values are reset to 0.
        /// </summary>
        public int geodeNumber = 0;
        /// <summary>
        /// Selects the spawn point in SpawnHalcyonite: 1, 2 or 3 pick fixed positions, and any
        /// other value uses the arena centre.
        /// </summary>
        public int lastGeode = 0;
        /// <summary>
        /// Static, so every instance shares it; it sets how many geodes trigger the spawn and gates
        /// the third and fourth tethers and regenerations.
        /// </summary>
        public static int geodeMax = 2;
        /// <summary>
        /// Latch that keeps FixedUpdate from spawning again until the count has returned to 0.
        /// </summary>
        public bool halcSpawned = false;
        public MeridianEventTriggerInteraction meridianEvent;
        public GameObject owner;
        public GeodeHalcyoniteController geode1;
        public GeodeHalcyoniteController geode2;
        public GeodeHalcyoniteController geode3;
        public GeodeHalcyoniteController geode4;
        /// <summary>
        /// Both cards are loaded synchronously when the component is created, so they are ready for
        /// the first spawn.
        /// </summary>
        public SpawnCard halcyoniteSpawnCard = Addressables.LoadAssetAsync<SpawnCard>(RoR2_DLC2_Halcyonite.cscHalcyonite_asset).WaitForCompletion();
        public SpawnCard golemSpawnCard = Addressables.LoadAssetAsync<SpawnCard>(RoR2_Base_Golem.cscGolem_asset).WaitForCompletion();

        public CharacterBody halcBody;

        private void OnEnable()
        {
            // The hook is a static event, so it is added on enable and removed in OnDisable to tie
            // it to this component's lifetime.
            On.RoR2.CharacterModel.Start += HalcChangeSize;
        }

        /// <summary>
        /// CharacterModel.Start hook. It scales only models whose body carries
        /// StormboundHalcyonite: model 1.2x, aim origin offset 1.25x. For example, an aim origin at
        /// (0, 2, 0) moves to (0, 2.5, 0).
        /// </summary>
        private void HalcChangeSize(On.RoR2.CharacterModel.orig_Start orig, CharacterModel self)
        {
            // orig runs first so the model completes its own Start before the scale is changed.
            orig(self);
            if (self.body)
            {
                if (self.body.masterObject)
                {
                    StormboundHalcyonite halc = self.body.GetComponent<StormboundHalcyonite>();
                    if (halc != null)
                    {
                        self.transform.localScale *= 1.2f;
                        if (self.body.aimOriginTransform)
                        {
                            self.body.aimOriginTransform.localPosition *= 1.25f;
                        }
                    }
                }
            }
        }

        private void OnDisable()
        {
            On.RoR2.CharacterModel.Start -= HalcChangeSize;
        }

        public void Start()
        {
            this.owner = base.gameObject;
        }

        public void FixedUpdate()
        {
            // Example with geodeMax 2: geodeNumber reaching 2 spawns the guardian. If no master
            // comes back, halcSpawned stays false and the spawn is tried again on the next tick.
            // When geodeNumber later drops to 0, the latch clears and the geodes are regenerated,
            // which arms the next spawn.
            if (geodeNumber < 0) { geodeNumber = 0; }
            if (geodeNumber >= geodeMax && halcSpawned == false)
            {
                SpawnHalcyonite();
            }
            if (geodeNumber == 0 && halcSpawned == true)
            {
                this.halcSpawned = false;
                this.RegenerateGeodes();
            }
        }

        public void SpawnHalcyonite()
        {
            // Reads the arena position from meridianEvent, which must be set before the count
            // reaches geodeMax.
            Vector3 spawnhere = meridianEvent.arenaCenter.transform.position;
            // For the three fixed points only the height of the arena centre is kept; x and z come
            // from the node chosen by lastGeode.
            Vector3 spawncharacterbody = spawnhere;
            if (lastGeode == 1)
            {
                spawncharacterbody = new Vector3(90f, spawnhere.y, -150f);
            }
            if (lastGeode == 2)
            {
                spawncharacterbody = new Vector3(140f, spawnhere.y, -135f);
            }
            if (lastGeode == 3)
            {
                spawncharacterbody = new Vector3(120f, spawnhere.y, -170f);
            }

            // Placement looks for the nearest node within 0 to 50 units of the chosen point.
            DirectorPlacementRule ruleOne = new DirectorPlacementRule
            {
                placementMode = DirectorPlacementRule.PlacementMode.NearestNode,
                minDistance = 0f,
                maxDistance = 50f,
                position = spawncharacterbody
            };

            DirectorSpawnRequest directorSpawnRequest = new DirectorSpawnRequest(halcyoniteSpawnCard, ruleOne, RoR2.Run.instance.runRNG);

            // The Void team override, together with the ignored member limit, lets the guardian
            // spawn whatever that team's current size.
            directorSpawnRequest.teamIndexOverride = new TeamIndex?(TeamIndex.Void);
            directorSpawnRequest.ignoreTeamMemberLimit = true;
            // Items and stats are applied in OnHalcSpawn through this callback rather than in this
            // method.
            directorSpawnRequest.onSpawnedServer += new System.Action<SpawnCard.SpawnResult>(this.OnHalcSpawn);
            GameObject gameobject = DirectorCore.instance.TrySpawnObject(directorSpawnRequest);

            if (gameobject != null)
            {
                RoR2.CharacterMaster master = gameobject.GetComponent<RoR2.CharacterMaster>();

                // halcSpawned is set only when a master is found, so a failed spawn leaves the
                // latch open for a retry on the next tick.
                if (master)
                {
                    Log.Message("HIII!! it me (:");
                    halcSpawned = true;
                    CharacterBody body = master.GetBody();

                    // HalcChangeSize looks for this component, and the component links the body
                    // back to this controller.
                    StormboundHalcyonite halc = body.gameObject.AddComponent<StormboundHalcyonite>();
                    halc.halcBody = body;
                    halcBody = body;
                    if (geode1 != null)
                    {
                        geode1.TetherToTarget(body.transform);
                    }
                    if (geode2 != null)
                    {
                        geode2.TetherToTarget(body.transform);
                    }
                    // With the default geodeMax of 2 both checks pass, so geode3 and geode4 are
                    // tethered too whenever they are set.
                    if (geodeMax <= 3)
                    {
                        if (geode3 != null)
                        {
                            geode3.TetherToTarget(body.transform);
                        }
                    }
                    if (geodeMax <= 4)
                    {
                        if (geode4 != null)
                        {
                            geode4.TetherToTarget(body.transform);
                        }
                    }
                    halc.mainController = this;

                }
            }

            // The two extra golems go to the two node points the guardian did not use. For
            // example, lastGeode 2 puts them at the points for nodes 1 and 3. They come only with
            // a guardian, so a failed spawn retried on the next tick adds none.
            if (halcSpawned && Main.hardMode && Configs.thunderGeodeGolems)
            {
                Vector3 spawnGolemAt = spawnhere;
                Vector3 spawnGolem2 = spawnhere;
                if (lastGeode == 1)
                {
                    spawnGolemAt = new Vector3(140f, spawnhere.y, -135f);
                    spawnGolem2 = new Vector3(120f, spawnhere.y, -170f);
                }
                if (lastGeode == 2)
                {
                    spawnGolemAt = new Vector3(90f, spawnhere.y, -150f);
                    spawnGolem2 = new Vector3(120f, spawnhere.y, -170f);
                }
                if (lastGeode == 3)
                {
                    spawnGolemAt = new Vector3(90f, spawnhere.y, -150f);
                    spawnGolem2 = new Vector3(140f, spawnhere.y, -135f);
                }
                DirectorPlacementRule ruleGolem = new DirectorPlacementRule
                {
                    placementMode = DirectorPlacementRule.PlacementMode.NearestNode,
                    minDistance = 0f,
                    maxDistance = 50f,
                    position = spawnGolemAt
                };

                DirectorSpawnRequest directorSpawnRequestGolem = new DirectorSpawnRequest(golemSpawnCard, ruleGolem, RoR2.Run.instance.runRNG);
                directorSpawnRequestGolem.teamIndexOverride = new TeamIndex?(TeamIndex.Void);
                directorSpawnRequestGolem.ignoreTeamMemberLimit = true;
                directorSpawnRequestGolem.onSpawnedServer += new System.Action<SpawnCard.SpawnResult>(this.OnGolemSpawn);
                DirectorCore.instance.TrySpawnObject(directorSpawnRequestGolem);
                DirectorPlacementRule ruleGolem2 = new DirectorPlacementRule
                {
                    placementMode = DirectorPlacementRule.PlacementMode.NearestNode,
                    minDistance = 0f,
                    maxDistance = 50f,
                    position = spawnGolem2
                };

                DirectorSpawnRequest directorSpawnRequestGolem2 = new DirectorSpawnRequest(golemSpawnCard, ruleGolem2, RoR2.Run.instance.runRNG);
                directorSpawnRequestGolem2.teamIndexOverride = new TeamIndex?(TeamIndex.Void);
                directorSpawnRequestGolem2.ignoreTeamMemberLimit = true;
                directorSpawnRequestGolem2.onSpawnedServer += new System.Action<SpawnCard.SpawnResult>(this.OnGolemSpawn);
                DirectorCore.instance.TrySpawnObject(directorSpawnRequestGolem2);
            }
        }

        /// <summary>
        /// Runs through onSpawnedServer for the guardian. Every guardian gets TeleportWhenOob and
        /// UseAmbientLevel; hard mode can add a random elite equipment and AdaptiveArmor.
        /// </summary>
        public void OnHalcSpawn(SpawnCard.SpawnResult result)
        {
            if (result.success == true)
            {
                RoR2.CharacterMaster master = result.spawnedInstance.GetComponent<RoR2.CharacterMaster>();

                if (master)
                {
                    Inventory inv = master.inventory;

                    if (inv)
                    {
                        inv.GiveItemPermanent(RoR2Content.Items.TeleportWhenOob, 1);
                        inv.GiveItemPermanent(RoR2Content.Items.UseAmbientLevel, 1);
                        if (Main.hardMode)
                        {
                            if (Configs.thunderGeodeElite)
                            {
                                List<EquipmentIndex> eliteEquipments = new List<EquipmentIndex>
                                {
                                    RoR2Content.Elites.Ice.eliteEquipmentDef.equipmentIndex,
                                    RoR2Content.Elites.Fire.eliteEquipmentDef.equipmentIndex,
                                    RoR2Content.Elites.Lightning.eliteEquipmentDef.equipmentIndex,
                                    DLC2Content.Elites.Aurelionite.eliteEquipmentDef.equipmentIndex
                                };
                                // The upper bound is exclusive, so one of the four entries is
                                // picked with equal weight.
                                int eliteIndex = UnityEngine.Random.RandomRangeInt(0, eliteEquipments.Count);
                                inv.SetEquipmentIndex(eliteEquipments[eliteIndex], true);
                            }
                            if (Configs.thunderGeodeArmor)
                            {
                                inv.GiveItemPermanent(RoR2Content.Items.AdaptiveArmor, 1);
                            }
                        }
                        // Hard mode uses the larger of the two HP settings. Example:
                        // thunderGeodeHP 10 and halcHP 5 give 10 BoostHp; outside hard mode halcHP
                        // alone is used.
                        int giveThisManyHpBoosts = Main.hardMode ? System.Math.Max(Configs.thunderGeodeHP, Configs.halcHP) : Configs.halcHP;
                        int giveThisManyDamageBoosts = Configs.halcDamage;
                        inv.GiveItemPermanent(RoR2Content.Items.BoostHp, giveThisManyHpBoosts);
                        inv.GiveItemPermanent(RoR2Content.Items.BoostDamage, giveThisManyDamageBoosts);
                    }

                    CharacterBody body = master.GetBody();

                    if (body != null)
                    {
                        // With halcLaser set, the secondary skill is emptied and disabled so the
                        // guardian cannot use it.
                        if (Configs.halcLaser)
                        {
                            body.skillLocator.secondary.stock = 0;
                            body.skillLocator.secondary.enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs for each of the two golems and gives them only BoostHp, thunderGeodeGolemHP stacks.
        /// </summary>
        public void OnGolemSpawn(SpawnCard.SpawnResult result)
        {
            if (result.success == true)
            {
                RoR2.CharacterMaster master = result.spawnedInstance.GetComponent<RoR2.CharacterMaster>();

                if (master)
                {
                    Inventory inv = master.inventory;

                    if (inv)
                    {
                        inv.GiveItemPermanent(RoR2Content.Items.BoostHp, Configs.thunderGeodeGolemHP);
                    }
                }
            }
        }
        /// <summary>
        /// A geode is flagged only when its controller is set and has gone inactive, and when the
        /// object registered under the same number in GeodeChanges exists and is active in the
        /// hierarchy. Flagging clears its tether and sets regenerating, which marks dirty bit 2 so
        /// clients receive it.
        /// </summary>
        public void RegenerateGeodes()
        {
            if (geode1 != null && !geode1.geodeActive)
            {
                if (GeodeChanges.geode1 != null)
                {
                    if (GeodeChanges.geode1.activeInHierarchy == true)
                    {
                        geode1.Untether();
                        geode1.Networkregenerating = true;
                    }
                }
            }
            if (geode2 != null && !geode2.geodeActive)
            {
                if (GeodeChanges.geode2 != null)
                {
                    if (GeodeChanges.geode2.activeInHierarchy == true)
                    {
                        geode2.Untether();
                        geode2.Networkregenerating = true;
                    }
                }
            }
            if (geodeMax <= 3)
            {
                if (geode3 != null && !geode3.geodeActive)
                {
                    if (GeodeChanges.geode3 != null)
                    {
                        if (GeodeChanges.geode3.activeInHierarchy == true)
                        {
                            geode3.Untether();
                            geode3.Networkregenerating = true;
                        }
                    }
                }
            }
            if (geodeMax <= 4)
            {
                if (geode4 != null && !geode4.geodeActive)
                {
                    if (GeodeChanges.geode4 != null)
                    {
                        if (GeodeChanges.geode4.activeInHierarchy == true)
                        {
                            geode4.Untether();
                            geode4.Networkregenerating = true;
                        }
                    }
                }
            }
        }

        private void UNetVersion()
        {
        }

        /// <summary>
        /// No state of its own is replicated, so nothing is written and false is returned.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return false;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }
    }
}
