/*
 * Adds an item that calls lightning down around its holder once the holder's dealt damage adds up
 * to a set multiple of their own base damage. On the server, each inventory change attaches or
 * updates an EyeOfTheStormBehaviour with the item's effective stack. The damage-dealt handler adds
 * to that behaviour's storedDamage and, at the threshold, fires the first strike and queues the
 * rest, which FixedUpdate then fires one per interval. The item drops at the Meridian arena centre
 * when the boss death state hands out its colossus item, and when sharing is enabled, picking it
 * up leaves every player with exactly one permanent copy.
 */
using System;
using RoR2;
using R2API;
using UnityEngine;

using EntityStates.FalseSonBoss;
using StormboundFalseSon.Changes;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using StormboundFalseSon.Modules;

namespace StormboundFalseSon.Changes
{
    public partial class EyeOfTheStorm
    {
        public static ItemDef eyetemDef;

        /// <summary>
        /// Loaded synchronously and cloned once, when the class is first used, so every strike
        /// instantiates the same cloned prefab.
        /// </summary>
        public static GameObject eyeLightningPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikeInstance_prefab).WaitForCompletion(), "StormboundEyeOfTheStormLightning");

        public void Init()
        {
            CreateLang();
            CreateItem();
            On.RoR2.CharacterBody.OnInventoryChanged += AddEyeOfTheStormBehaviour;
            GlobalEventManager.onServerDamageDealt += OnEyeDamageDealt;
            On.EntityStates.FalseSonBoss.SkyJumpDeathState.GiveColossusItem += OnGiveColossusItem;
            On.RoR2.ItemDef.AttemptGrant += OnAttemptGrantItem;
        }

        public static void CreateLang()
        {
            LanguageAPI.Add("STORMBOUND_ITEM_EYEOFTHESTORM_NAME", "Eye Of The Storm");
            // Appended to both the pickup text and the description, so both mention sharing only
            // when it is enabled.
            string sharingPart = (Configs.eyeSharing == true ? " <style=cIsTierBoss>All players get a copy of this item.</style>" : "");
            string pickupText = $"After dealing enough damage, lightning randomly strikes around you.{sharingPart}";
            LanguageAPI.Add("STORMBOUND_ITEM_EYEOFTHESTORM_PICKUP", pickupText);
            bool multiple = Configs.eyeLightningCount > 1;
            // Worked example with eyeDamage 5, count 3, range 20 and damage 2: "For every 500%
            // base damage that you deal, 3 Lightning Bolts randomly strike within 20m of you, each
            // dealing 200% ...". A count of 1 drops the plural "s" and "each " and uses "strikes".
            string descText = $"For every <style=cIsDamage>{Configs.eyeDamage * 100f}%</style> base damage that you deal, <style=cIsUtility>{Configs.eyeLightningCount} Lightning Bolt{(multiple ? "s" : "")}</style> randomly strike{(multiple ? "" : "s")} within <style=cIsUtility>{Configs.eyeLightningRange}m</style> of you, {(multiple ? "each " : "")}dealing <style=cIsDamage>{Configs.eyeLightningDamage * 100f}%</style> damage to foes struck and inflicting <style=cIsUtility>Lunar Ruin</style>.{sharingPart}";
            LanguageAPI.Add("STORMBOUND_ITEM_EYEOFTHESTORM_DESC", descText);
        }

        private void AddEyeOfTheStormBehaviour(On.RoR2.CharacterBody.orig_OnInventoryChanged orig, CharacterBody self)
        {
            if (NetworkServer.active)
            {
                // Runs before the original handler; in RoR2, a stack of zero makes AddItemBehavior
                // remove the behaviour, so losing the last copy detaches it.
                self.AddItemBehavior<EyeOfTheStormBehaviour>(self.inventory.GetItemCountEffective(eyetemDef));
            }
            orig.Invoke(self);
        }
        
        public class EyeOfTheStormBehaviour : CharacterBody.ItemBehavior
        {
            /// <summary>
            /// Counts fixed-timestep time since the last queued strike; it only advances while
            /// strikes are pending.
            /// </summary>
            public float stopwatch;
            /// <summary>
            /// Damage dealt, measured in multiples of the holder's base damage, not in raw damage.
            /// </summary>
            public float storedDamage;
            public int strikesRemaining;
            private void Start()
            {
                this.stopwatch = 0f;
            }

            private void FixedUpdate()
            {
                if (this.strikesRemaining > 0 && this.body != null)
                {
                    this.stopwatch += Time.fixedDeltaTime;
                    if (this.stopwatch >= Configs.eyeLightningInterval)
                    {
                        // Reset to zero rather than reduced by the interval, so any overshoot
                        // within the frame is dropped and the gap between strikes is never shorter
                        // than the interval.
                        this.stopwatch = 0f;
                        this.strikesRemaining -= 1;
                        this.FireLightning();
                    }
                }
            }

            public void FireLightning()
            {
                DamageTypeCombo dmgType = new DamageTypeCombo(DamageType.ApplyMercExpose, DamageTypeExtended.GenericUtility, DamageSource.NoneSpecified);

                var blastAttack = new BlastAttack
                {
                    attacker = this.body.gameObject,
                    baseDamage = Configs.eyeLightningDamage * this.body.damage,
                    baseForce = 0f,
                    radius = Configs.eyeLightningRadius,
                    damageType = dmgType,
                    teamIndex = TeamIndex.Player
                };
                // Tags the blast with the mod's own modded damage type, on top of the combo set
                // above.
                DamageAPI.AddModdedDamageType(ref blastAttack.damageType, DamageTypes.stormboundEyeOfTheStormImmunity);
                // Vector3.zero serves as the "no ground found yet" marker that drives the retry
                // loop below.
                Vector3 strikePosition = Vector3.zero;
                int circleRetriesCount = 0;

                while (strikePosition == Vector3.zero)
                {
                    circleRetriesCount += 1;
                    // Normalizing puts the point on the circle's edge, so every attempt lands
                    // exactly eyeLightningRange from the feet horizontally, never closer.
                    Vector2 circleVec = UnityEngine.Random.insideUnitCircle.normalized * Configs.eyeLightningRange;
                    Vector3 offsetVec = new Vector3(body.footPosition.x + circleVec.x, body.footPosition.y + 10f, body.footPosition.z + circleVec.y);
                    // The ray starts 12 units above foot height and is cast 200 units down against
                    // world geometry and character bodies.
                    Ray ray = new Ray(offsetVec + Vector3.up * 2f, Vector3.down);
                    if (Physics.Raycast(ray, out RaycastHit raycastHit, 200f, LayerIndex.world.mask | LayerIndex.CommonMasks.characterBodiesOrDefault, QueryTriggerInteraction.Ignore))
                    {
                        strikePosition = raycastHit.point;
                    }
                    else if (circleRetriesCount >= 50)
                    {
                        break;
                    }
                }

                GameObject strikeObject = UnityEngine.Object.Instantiate<GameObject>(eyeLightningPrefab, strikePosition, body.transform.rotation);
                LightningStrikeInstance strikeInstance = strikeObject.GetComponent<LightningStrikeInstance>();
                // Base damage was taken from body.damage when this method ran, so buffs that come
                // later during the strike delay don't change the hit.
                strikeInstance.Initialize(strikePosition, blastAttack, Configs.eyeLightningDelay, true);
            }
        }

        /// <summary>
        /// Runs on the server for every damage event and only acts for attackers with a live
        /// behaviour and a nonzero stack.
        /// </summary>
        private void OnEyeDamageDealt(DamageReport damageReport)
        {
            if (damageReport.attackerBody != null)
            {
                EyeOfTheStormBehaviour eyeBehaviour = damageReport.attackerBody.GetComponent<EyeOfTheStormBehaviour>();
                if (eyeBehaviour != null && eyeBehaviour.stack > 0)
                {
                    // Damage dealt while a burst is still firing doesn't count toward the next
                    // burst.
                    if (eyeBehaviour.strikesRemaining <= 0)
                    {
                        // Example: with body damage 12, a hit for 30 adds 2.5, so a threshold of 5
                        // is reached on the second such hit.
                        eyeBehaviour.storedDamage += (damageReport.damageDealt / damageReport.attackerBody.damage);
                        Log.Message(eyeBehaviour.storedDamage);
                        if (eyeBehaviour.storedDamage >= Configs.eyeDamage)
                        {
                            eyeBehaviour.storedDamage = 0f;
                            // One strike fires at once, so count 3 leaves 2 for FixedUpdate at one
                            // per interval, and count 1 leaves none.
                            eyeBehaviour.strikesRemaining = Configs.eyeLightningCount - 1;
                            eyeBehaviour.FireLightning();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the original reward, the server also drops one Eye droplet, with no velocity, at
        /// the Meridian arena centre.
        /// </summary>
        private void OnGiveColossusItem(On.EntityStates.FalseSonBoss.SkyJumpDeathState.orig_GiveColossusItem orig, EntityStates.FalseSonBoss.SkyJumpDeathState self)
        {
            orig.Invoke(self);
            if (NetworkServer.active)
            {
                Vector3 dropPosition = RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.position;
                Vector3 velocity = Vector3.zero;
                RoR2.PickupDropletController.CreatePickupDroplet(new GenericPickupController.CreatePickupInfo
                {
                    pickupIndex = PickupCatalog.FindPickupIndex(eyetemDef.itemIndex),
                    rotation = Quaternion.identity
                }, dropPosition, velocity);
            }
        }
        
        /// <summary>
        /// Runs after every item grant; the original grant finishes first, so the picker already
        /// holds the new copy when the counts below are read.
        /// </summary>
        private void OnAttemptGrantItem(On.RoR2.ItemDef.orig_AttemptGrant orig, ref PickupDef.GrantContext context)
        {
            orig.Invoke(ref context);
            if (Configs.eyeSharing == true)
            {
                PickupDef pickupDef = PickupCatalog.GetPickupDef(context.controller.pickup.pickupIndex);
                ItemIndex itemIndex = pickupDef != null ? pickupDef.itemIndex : ItemIndex.None;
                ItemDef grantedItemDef = ItemCatalog.GetItemDef(itemIndex);
                // The name check must match the name the item is given when CreateItem builds it.
                if (grantedItemDef != null && grantedItemDef.name == "EyeOfTheStorm_Stormbound")
                {
                    foreach (PlayerCharacterMasterController pCMC in PlayerCharacterMasterController.instances)
                    {
                        if (pCMC != null)
                        {
                            CharacterBody body = pCMC.master.GetBody();
                            if (body != null)
                            {
                                if (body.inventory != null)
                                {
                                    // Brings each player with a body and inventory to exactly one
                                    // permanent copy: 0 gets one added, 3 has 2 removed, and 1 is
                                    // left alone.
                                    int currentEyeCount = body.inventory.GetItemCountPermanent(grantedItemDef);
                                    if (currentEyeCount <= 0)
                                    {
                                        body.inventory.GiveItemPermanent(grantedItemDef);
                                    }
                                    if (currentEyeCount > 1)
                                    {
                                        body.inventory.RemoveItemPermanent(grantedItemDef, currentEyeCount - 1);
                                    }
                                }
                            }
                        }
                    }
                    // Each shared Eye pickup on the meridian stage also spawns the code hint.
                    if (RoR2.Stage.instance.sceneDef.cachedName == "meridian")
                    {
                        HardModeUnlock.SpawnCodeHint();
                    }
                }

            }
        }
    }
}
