/*
 * Reworks titan bodies whose name contains "Gold": their spawn stats, fist attack, charged beam
 * and rock-crown attack, plus where channelled titans are placed. Initialize registers MonoMod
 * hooks according to config flags, and most hooks test the body name and otherwise defer to the
 * original method. The beam runs through ChargeMegaLaser enter, which attaches an
 * AurelioniteLaserController, then through the aim and charge updates that store a direction and
 * fire projectiles, and then hands that direction to a FireGoldLaser state. The crown runs through
 * RechargeRocks enter, which sets the shared startDelay and spawns a TitanRockController on the
 * server. OnRockStart then adds a GoldRockController, which OnRockUpdate drives every fixed tick
 * to spin and fire lasers.
 */
using BepInEx;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using R2API;
using RoR2.Projectile;
using RoR2.CharacterAI;
using EntityStates.TitanMonster;
using StormboundFalseSon.Changes;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using UnityEngine.Networking;
using StormboundFalseSon.Modules;

namespace StormboundFalseSon.Changes
{
    /// <summary>
    /// Holds no per-instance state except the fist pattern, so one instance with Initialize called
    /// once is enough. Every hook is added with +=, so calling Initialize twice would register each
    /// handler twice.
    /// </summary>
    public class AurelioniteChanges
    {
        /// <summary>
        /// Loaded synchronously when the class is first touched, because WaitForCompletion blocks
        /// until the asset is ready. Each crown laser beam is instantiated from this prefab.
        /// </summary>
        public static GameObject laserPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Titan.LaserTitanGold_prefab).WaitForCompletion();

        /// <summary>
        /// Effect spawned at the left fist every vfxInterval while the crown is charging.
        /// </summary>
        private static GameObject fistPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Titan.ExplosionGolemClap_prefab).WaitForCompletion();

        /// <summary>
        /// Only read in Initialize, to edit the AI skill drivers on the master prefab.
        /// </summary>
        private static GameObject auriMasterPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Titan.TitanGoldMaster_prefab).WaitForCompletion();

        /// <summary>
        /// Seconds between crown damage volleys. It is also the starting value of each rock's
        /// fireTimer, so the first volley lands one interval after damage begins.
        /// </summary>
        public static float laserInterval = 0.04f;

        /// <summary>
        /// Local-space offset from the rock's target transform. OnRockUpdate converts it with
        /// TransformPoint, so the crown holds above and slightly behind whatever it follows.
        /// </summary>
        public static Vector3 targetGoldPosition = new Vector3(0f, 20f, -2f);

        /// <summary>
        /// One centre point plus four points at 12.5 and four at 25 along the x and z axes, forming
        /// a plus shape. OnTitanFistAttack rotates the whole shape by a random yaw and uses the
        /// index order to stagger the timing.
        /// </summary>
        private Vector3[] goldFistPattern = new Vector3[]
        {
            new Vector3(0f, 0f, 0f),
            new Vector3(12.5f, 0f, 0f),
            new Vector3(-12.5f, 0f, 0f),
            new Vector3(0f, 0f, 12.5f),
            new Vector3(0f, 0f, -12.5f),
            new Vector3(25f, 0f, 0f),
            new Vector3(-25f, 0f, 0f),
            new Vector3(0f, 0f, 25f),
            new Vector3(0f, 0f, -25f)
        };
        /// <summary>
        /// Set by OnRockChargeEnter and read by every GoldRockController. Because it is static, the
        /// most recent crown cast sets the delay for all rocks that are active at that time.
        /// </summary>
        public static float startDelay;

        /// <summary>
        /// Each feature is hooked only when its config flag is on. The spawn-stat hook is always
        /// installed.
        /// </summary>
        public void Initialize()
        {
            On.EntityStates.TitanMonster.SpawnState.OnEnter += OnTitanSpawnEnter;
            if (Configs.auriSwordEnable)
            {
                On.EntityStates.TitanMonster.FireGoldFist.PlacePredictedAttack += OnTitanFistAttack;
            }
            if (Configs.auriCrownEnable)
            {
                On.EntityStates.TitanMonster.RechargeRocks.OnEnter += OnRockChargeEnter;
                On.EntityStates.TitanMonster.RechargeRocks.FixedUpdate += OnRockChargeUpdate;
                On.EntityStates.TitanMonster.RechargeRocks.OnExit += OnRockChargeExit;
                On.RoR2.TitanRockController.Start += OnRockStart;
                On.RoR2.TitanRockController.FixedUpdate += OnRockUpdate;
                On.RoR2.TitanRockController.FixedUpdateServer += OnRockUpdateServer;
                // Any driver whose customName is "RechargeRocks" gets a maxUserHealthFraction of
                // 1. This lets the AI pick the crown at any health fraction, not only below a
                // threshold.
                AISkillDriver[] drivers = auriMasterPrefab.GetComponents<AISkillDriver>();
                foreach (AISkillDriver driver in drivers)
                {
                    string currentName = driver.customName;
                    if (currentName == "RechargeRocks")
                    {
                        driver.maxUserHealthFraction = 1f;
                    }
                }
            }
            if (Configs.auriBeamEnable)
            {
                On.EntityStates.TitanMonster.ChargeMegaLaser.OnEnter += OnTitanChargeEnter;
                On.EntityStates.TitanMonster.FireMegaLaser.OnEnter += OnTitanLaserEnter;
                On.EntityStates.TitanMonster.ChargeGoldMegaLaser.FixedUpdate += OnTitanChargeUpdate;
                On.EntityStates.TitanMonster.ChargeMegaLaser.Update += OnTitanChargeAimUpdate;
                On.EntityStates.TitanMonster.FireGoldMegaLaser.FixedUpdate += OnTitanLaserUpdate;
                On.EntityStates.TitanMonster.ChargeMegaLaser.OnExit += OnTitanChargeExit;
                On.EntityStates.TitanMonster.FireMegaLaser.OnExit += OnTitanLaserExit;
            }
            if (Configs.auriFixedSpawn)
            {
                // Installed as an IL edit, so its effect depends on the instruction layout of
                // TryStartChannelingTitansServer.
                IL.RoR2.GoldTitanManager.TryStartChannelingTitansServer += IL_ChannelTitan;
            }
        }

        /// <summary>
        /// Finds the first store into local 3, then pushes that local again and passes it to a
        /// delegate. The delegate can reset the placement range and position before the method goes
        /// on to use the rule. If no such store is found, only an error is logged and the method
        /// stays unchanged.
        /// </summary>
        public void IL_ChannelTitan(ILContext il)
        {
            ILCursor c = new ILCursor(il);
            if (c.TryGotoNext(MoveType.After, x => x.MatchStloc(3)))
            {
                // The delegate consumes the value this pushes, so the evaluation stack stays
                // balanced.
                c.Emit(OpCodes.Ldloc_3);
                c.EmitDelegate<Action<DirectorPlacementRule>>((placementRule) =>
                {
                    // The rule is changed only while this GoldTitanManager flag is set. In every
                    // other case the placement chosen by the game is kept.
                    if (GoldTitanManager.isFalseSonBossLunarShardBrokenMaster)
                    {
                        placementRule.maxDistance = 25f;
                        placementRule.minDistance = 0f;
                        // The x and z are fixed values and only the height comes from the arena
                        // centre. The titan is placed within 25 units of (120, arena y, -170).
                        Transform spawnCenter = MeridianEventTriggerInteraction.instance.arenaCenter;
                        Vector3 newSpawnCenter = new Vector3(120f, spawnCenter.position.y, -170f);
                        placementRule.position = newSpawnCenter;
                    }
                });
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }

        /// <summary>
        /// The stats are written before orig runs, so they are in place when the spawn state
        /// starts. Regen scales with max health: for example, a base HP of 2000 with auriRegen 0.01
        /// gives base regen 20.
        /// </summary>
        private void OnTitanSpawnEnter(On.EntityStates.TitanMonster.SpawnState.orig_OnEnter orig, SpawnState self)
        {
            if (self.characterBody && self.characterBody.name.Contains("Gold"))
            {
                self.characterBody.baseMaxHealth = Configs.auriBaseHP;
                self.characterBody.levelMaxHealth = Configs.auriLevelHP;
                self.characterBody.baseRegen = self.characterBody.baseMaxHealth * Configs.auriRegen;
                self.characterBody.levelRegen = self.characterBody.levelMaxHealth * Configs.auriRegen;
                self.characterBody.baseArmor = Configs.auriBaseArmor;
                self.characterBody.levelArmor = Configs.auriLevelArmor;
                // The damage, speed and armor-item changes apply only when a Meridian event
                // instance exists and its state value is above 0.
                if (MeridianEventTriggerInteraction.instance != null && (int)MeridianEventTriggerInteraction.instance.meridianEventState > 0)
                {
                    if (Configs.auriReducedStats)
                    {
                        self.characterBody.baseDamage *= Configs.auriDamageMultFS;
                        self.characterBody.levelDamage *= Configs.auriDamageMultFS;
                        self.characterBody.baseMoveSpeed *= Configs.auriSpeedMultFS;
                        self.characterBody.levelMoveSpeed *= Configs.auriSpeedMultFS;
                    }
                    // Items are granted only on the server. The count check means a body that
                    // already has the item is not given another, so the item does not stack.
                    if (NetworkServer.active && Configs.auriAdaptiveArmor)
                    {
                        //add new one
                        int itemCount = self.characterBody.inventory.GetItemCountEffective(RoR2Content.Items.AdaptiveArmor);
                        if (itemCount == 0)
                        {
                            self.characterBody.inventory.GiveItemPermanent(RoR2Content.Items.AdaptiveArmor, 1);
                        }
                    }
                }
            }
            orig(self);
        }

        /// <summary>
        /// Runs after orig so the configured duration replaces the one the original enter set. An
        /// existing controller is re-initialised instead of adding a second one, so the body keeps
        /// at most one.
        /// </summary>
        private void OnTitanChargeEnter(On.EntityStates.TitanMonster.ChargeMegaLaser.orig_OnEnter orig, ChargeMegaLaser self)
        {
            orig(self);
            if (self.characterBody && self.characterBody.name.Contains("Gold"))
            {
                self.duration = Configs.auriBeamDuration;
                if (self.gameObject.TryGetComponent<AurelioniteLaserController>(out var laserController))
                {
                    laserController.Init(self);
                }
                else
                {
                    laserController = self.gameObject.AddComponent<AurelioniteLaserController>();
                    laserController.Init(self);
                }
            }
        }

        /// <summary>
        /// Fully replaces the gold charge tick: orig is never called, so fixedAge is advanced here.
        /// Only the authority with a controller fires projectiles and changes state. Other copies
        /// just age the state.
        /// </summary>
        private void OnTitanChargeUpdate(On.EntityStates.TitanMonster.ChargeGoldMegaLaser.orig_FixedUpdate orig, ChargeGoldMegaLaser self)
        {
            self.fixedAge += self.GetDeltaTime();
            if (self.isAuthority && self.gameObject.TryGetComponent<AurelioniteLaserController>(out var laserController))
            {
                self.duration = Configs.auriBeamDuration;
                // The stopwatch is scaled by attack speed. At 8 shots per second the threshold is
                // 0.125 s, and at attack speed 2 a shot comes about every 0.0625 s.
                laserController.projectileStopwatch += self.GetDeltaTime() * self.attackSpeedStat;
                if (laserController.projectileStopwatch >= 1f / laserController.projectileFireFrequency)
                {
                    // The spread narrows as the charge goes on. For example, a spread of 10 and an
                    // accuracy of 2 give a range of ±4 degrees at 3 seconds.
                    float currentSpread = Configs.auriBeamProjectileSpread - self.fixedAge * Configs.auriBeamProjectileAccuracy;
                    Ray aimRay = self.GetAimRay();
                    aimRay.direction = laserController.laserDirection;
                    // Shots start from the same point the aim update uses as the first node of the
                    // charge line, so projectiles leave along the drawn laser.
                    aimRay.origin = self.laserEffect.transform.parent.position;
                    aimRay.direction = Util.ApplySpread(aimRay.direction, -currentSpread, currentSpread, 1f, 1f, 0f, 0f);

                    // Subtracting one period keeps the leftover time. At most one projectile fires
                    // per tick, so any excess carries into later ticks.
                    laserController.projectileStopwatch -= 1f / laserController.projectileFireFrequency;
                    ProjectileManager.instance.FireProjectileWithoutDamageType(StormboundFalseSon.Modules.Projectiles.auriBeam, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), self.gameObject, self.damageStat * Configs.auriBeamProjectileDamage, 0f, Util.CheckRoll(self.critStat, self.characterBody.master), DamageColorIndex.Default, speedOverride: Configs.auriBeamProjectileSpeed);
                }
                // Once the configured duration has passed, the stored direction is handed to
                // FireGoldLaser, so the fire state aims where the charge line last pointed.
                if (self.fixedAge >= Configs.auriBeamDuration)
                {
                    FireGoldLaser laserState = new FireGoldLaser();
                    laserState.laserDirection = laserController.laserDirection;
                    self.outer.SetNextState(laserState);
                }
                else
                {

                }
            }
        }

        /// <summary>
        /// Replaces the base aim and line update for gold authority bodies that have a controller.
        /// Any other case runs orig. The state's age is advanced here because orig is skipped.
        /// </summary>
        private void OnTitanChargeAimUpdate(On.EntityStates.TitanMonster.ChargeMegaLaser.orig_Update orig, ChargeMegaLaser self)
        {
            if (self.isAuthority && self.gameObject.TryGetComponent<AurelioniteLaserController>(out var laserController) && self.characterBody.name.Contains("Gold"))
            {
                self.duration = Configs.auriBeamDuration;
                self.age += Time.deltaTime;
                if (self.laserEffect && self.laserLineComponent)
                {
                    float maxDistance = 1000f;
                    Ray aimRay = self.GetAimRay();
                    self.enemyFinder.RefreshCandidates();
                    // Locks onto the first enemyFinder result each frame, if there is one, and
                    // turns the aim ray toward that target's transform.
                    self.lockedOnHurtBox = self.enemyFinder.GetResults().FirstOrDefault();
                    if (self.lockedOnHurtBox)
                    {
                        aimRay.direction = self.lockedOnHurtBox.transform.position - aimRay.origin;
                    }
                    Vector3 position = self.laserEffect.transform.parent.position; //1st node
                    Vector3 point = aimRay.GetPoint(maxDistance);
                    // Negating (start minus far point) gives the direction from the line's first
                    // node to the point 1000 units along the aim ray. The direction is taken
                    // before the raycast below shortens the drawn endpoint.
                    laserController.laserDirection = position - point;
                    laserController.laserDirection *= -1f;
                    // The raycast only moves the visible end of the line onto world or body
                    // geometry. laserDirection keeps the unshortened aim.
                    if (Physics.Raycast(aimRay, out var hitInfo, maxDistance, LayerIndex.world.mask | LayerIndex.CommonMasks.characterBodiesOrDefault))
                    {
                        point = hitInfo.point;
                    }
                    self.laserLineComponent.SetPosition(0, position);
                    self.laserLineComponent.SetPosition(1, point);
                    float laserWidth;
                    // The width grows with the charge fraction until 0.5 s remain. For example,
                    // with a duration of 3 and an age of 1.5 the width is half the maximum. After
                    // that the line flashes, switching on or off every 1/30 s.
                    if (self.duration - self.age > 0.5f)
                    {
                        laserWidth = self.age / self.duration;
                    }
                    else
                    {
                        self.flashTimer -= Time.deltaTime;
                        if (self.flashTimer <= 0f)
                        {
                            self.laserOn = !self.laserOn;
                            self.flashTimer = 0.033333335f;
                        }
                        laserWidth = (self.laserOn ? 1f : 0f);
                    }
                    laserWidth *= ChargeMegaLaser.laserMaxWidth;
                    self.laserLineComponent.startWidth = laserWidth;
                    self.laserLineComponent.endWidth = laserWidth;
                }
            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// The projectile stopwatch is cleared when the charge ends, so the next charge does not
        /// start with time left over.
        /// </summary>
        private void OnTitanChargeExit(On.EntityStates.TitanMonster.ChargeMegaLaser.orig_OnExit orig, ChargeMegaLaser self)
        {
            orig(self);
            if (self.isAuthority && self.gameObject.TryGetComponent<AurelioniteLaserController>(out var laserController) && self.characterBody.name.Contains("Gold"))
            {
                laserController.projectileStopwatch = 0f;
            }
        }

        /// <summary>
        /// For gold bodies orig is skipped, and only the stats, aim ray and model transform are
        /// cached. The base laser enter does not run for them.
        /// </summary>
        private void OnTitanLaserEnter(On.EntityStates.TitanMonster.FireMegaLaser.orig_OnEnter orig, FireMegaLaser self)
        {
            if (self.characterBody && self.characterBody.name.Contains("Gold"))
            {
                if (self.characterBody)
                {
                    self.attackSpeedStat = self.characterBody.attackSpeed;
                    self.damageStat = self.characterBody.damage;
                    self.critStat = self.characterBody.crit;
                    self.moveSpeedStat = self.characterBody.moveSpeed;
                }
                self.aimRay = self.GetAimRay();
                self.modelTransform = self.GetModelTransform();
            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// Replaces the gold fire tick entirely. Each tick it logs a warning and sets the next
        /// state to main, so the state ends on its first fixed update.
        /// </summary>
        private void OnTitanLaserUpdate(On.EntityStates.TitanMonster.FireGoldMegaLaser.orig_FixedUpdate orig, FireGoldMegaLaser self)
        {
            float deltaTime = self.GetDeltaTime();
            self.fireStopwatch += deltaTime;
            self.stopwatch += deltaTime;
            Log.Warning("Whoopsies");
            self.outer.SetNextStateToMain();
        }

        /// <summary>
        /// For gold bodies orig is skipped here too, which pairs with the enter hook that also
        /// skipped orig.
        /// </summary>
        private void OnTitanLaserExit(On.EntityStates.TitanMonster.FireMegaLaser.orig_OnExit orig, FireMegaLaser self)
        {
            if (self.characterBody && self.characterBody.name.Contains("Gold"))
            {

            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// Replaces the original placement. The blasts are centred on the ground under the AI's
        /// current enemy when this copy has authority. Otherwise they are centred on the titan's
        /// foot position.
        /// </summary>
        private void OnTitanFistAttack(On.EntityStates.TitanMonster.FireGoldFist.orig_PlacePredictedAttack orig, FireGoldFist self)
        {
            Vector3 position = self.characterBody.footPosition;
            if (self.characterBody.master.TryGetComponent<BaseAI>(out var baseAI))
            {
                BaseAI.Target currentEnemy = baseAI.currentEnemy;
                // The checks guard against an AI that has no target, and a target whose object is
                // gone.
                if (currentEnemy != null && baseAI.currentEnemy.gameObject != null && self.isAuthority)
                {
                    //normal attack patternlike
                    float randomOffsetX = currentEnemy.gameObject.transform.position.x + UnityEngine.Random.Range(-10f, 10f);
                    float randomOffsetY = currentEnemy.gameObject.transform.position.y + 5f;
                    float randomOffsetZ = currentEnemy.gameObject.transform.position.z + UnityEngine.Random.Range(-10f, 10f);
                    position = currentEnemy.gameObject.transform.position;
                    // Casts 200 units straight down from 1 unit above the enemy, against world
                    // geometry only. If it hits, the blasts are centred on the floor with up to 1
                    // unit of jitter. If it misses, they are centred on the enemy's own position.
                    if (Physics.Raycast(new Ray(currentEnemy.gameObject.transform.position + Vector3.up, Vector3.down), out RaycastHit raycastHit, 200f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                    {
                        position = raycastHit.point;
                        position.x += UnityEngine.Random.Range(-1f, 1f);
                        position.z += UnityEngine.Random.Range(-1f, 1f);
                    }
                }
            }
            bool firedBlast = false;
            // One random yaw turns the whole plus pattern, so all nine blasts keep their relative
            // layout.
            float yawOffset = UnityEngine.Random.Range(0f, 360f);
            Vector3 randomOffsetForward = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
            for (int i = 0; i < goldFistPattern.Length; i++)
            {
                float predictedFireTime = 0f;
                // Delays are set by index: index 0 gets the base delay, indices 1 to 4 get one
                // extra interval, and indices 5 to 8 get two. With an interval of 0.2, the centre,
                // the 12.5 ring and the 25 ring land 0.2 s apart.
                if (i >= 1)
                {
                    predictedFireTime += Configs.auriSwordInterval;
                }
                if (i >= 5)
                {
                    predictedFireTime += Configs.auriSwordInterval;
                }
                // The configured delay is reduced by the gap between FireFist's entry and tracking
                // durations, so the configured delay is measured from a point inside the original
                // attack's timing.
                predictedFireTime += Configs.auriSwordDelay - (FireFist.entryDuration - FireFist.trackingDuration);
                Vector3 patternOffset = goldFistPattern[i];
                Vector3 point = Quaternion.AngleAxis(yawOffset, Vector3.up) * patternOffset;
                Vector3 blast = point + position;
                self.PlaceSingleDelayBlast(blast, predictedFireTime);
            }
        }

        /// <summary>
        /// For gold bodies this replaces the whole original enter. It sets the stats, timing,
        /// animation and charge effect itself, and spawns the rock controller.
        /// </summary>
        private void OnRockChargeEnter(On.EntityStates.TitanMonster.RechargeRocks.orig_OnEnter orig, RechargeRocks self)
        {
            if (self.characterBody && self.characterBody.name.Contains("Gold"))
            {
                if (self.characterBody)
                {
                    self.attackSpeedStat = self.characterBody.attackSpeed;
                    self.damageStat = self.characterBody.damage;
                    self.critStat = self.characterBody.crit;
                    self.moveSpeedStat = self.characterBody.moveSpeed;
                }
                self.stopwatch = 0f;
                // With a crown duration of 10, the lasers appear 2 seconds in.
                startDelay = Configs.auriCrownDuration / 5f;
                self.duration = Configs.auriCrownDuration;
                Transform modelTransform = self.GetModelTransform();
                Util.PlaySound(RechargeRocks.attackSoundString, self.gameObject);
                // The animation is crossfaded over the full crown duration. OnRockChargeUpdate
                // later changes the animator speed in phases.
                self.PlayCrossfade("Body", "RechargeRocks", "RechargeRocks.playbackRate", self.duration, 0.2f);


                Animator modelAnimator = self.GetModelAnimator();
                if (modelTransform)
                {
                    ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                    if (childLocator)
                    {
                        // The charge effect is parented to the left fist so it follows the hand.
                        // Its particle duration is stretched to 1.5 times the crown duration.
                        Transform transform = childLocator.FindChild("LeftFist");
                        if (transform && RechargeRocks.effectPrefab)
                        {
                            self.chargeEffect = UnityEngine.Object.Instantiate<GameObject>(RechargeRocks.effectPrefab, transform.position, transform.rotation);
                            self.chargeEffect.transform.parent = transform;
                            ScaleParticleSystemDuration scaleDuration = self.chargeEffect.GetComponent<ScaleParticleSystemDuration>();
                            if (scaleDuration)
                            {
                                scaleDuration.newDuration = self.duration * 1.5f;
                            }
                        }
                    }
                }
                if (modelAnimator)
                {
                }
                // Only the server creates and spawns the networked rock controller. Clients
                // receive it through NetworkServer.Spawn.
                if (NetworkServer.active)
                {
                    GameObject rockControllerObject = UnityEngine.Object.Instantiate<GameObject>(RechargeRocks.rockControllerPrefab);
                    rockControllerObject.GetComponent<TitanRockController>().SetOwner(self.gameObject);
                    NetworkServer.Spawn(rockControllerObject);
                }
            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// Runs after orig, then adds gold-only visuals and animator pacing based on the state's
        /// stopwatch, which OnEnter reset to 0.
        /// </summary>
        private void OnRockChargeUpdate(On.EntityStates.TitanMonster.RechargeRocks.orig_FixedUpdate orig, RechargeRocks self)
        {
            orig(self);
            if (self.characterBody && self.characterBody.name.Contains("Gold"))
            {
                // This marks the last 7.5 percent of the crown. With a duration of 10, that starts
                // at 9.25 s.
                bool endListening = self.stopwatch >= Configs.auriCrownDuration * 0.925f;
                // The GoldRockController lives on the rock object. This lookup only finds it if
                // that component is on the titan's own GameObject.
                if (self.gameObject.TryGetComponent<GoldRockController>(out var rockController))
                {
                    //vfx
                    if (!endListening)
                    {
                        // A fist effect spawns once per vfxInterval and stops in the final phase.
                        // The stopwatch is reset to 0 rather than reduced, so leftover time is
                        // dropped.
                        rockController.vfxStopwatch += self.GetDeltaTime();
                        if (rockController.vfxStopwatch >= rockController.vfxInterval)
                        {
                            Transform modelTransform = self.GetModelTransform();
                            if (modelTransform)
                            {
                                ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                                if (childLocator)
                                {
                                    Transform transform = childLocator.FindChild("LeftFist");
                                    if (transform != null)
                                    {
                                        EffectData effectData = new EffectData
                                        {
                                            origin = transform.position,
                                            scale = 1f,
                                            rotation = transform.rotation
                                        };
                                        EffectManager.SpawnEffect(fistPrefab, effectData, true);
                                    }
                                }
                            }
                            rockController.vfxStopwatch = 0f;
                        }
                    }
                }


                Animator animator = self.GetModelAnimator();
                if (animator == null)
                {
                    Log.Warning("Failed!");
                }
                else
                {
                    // Animator speed phases, for a duration of 10: normal speed until 5 s, 0.2
                    // from 5 to 9.25 s, then 4 for the rest.
                    if (endListening)
                    {
                        animator.speed = 4f;
                    }
                    else if (self.stopwatch >= Configs.auriCrownDuration * 0.5f)
                    {
                        animator.speed = 0.2f;
                    }
                    else
                    {
                        animator.speed = 1f;
                    }
                }
            }
        }

        /// <summary>
        /// The animator speed is reset to 1 because the update hook changed it. Otherwise the body
        /// would keep the slowed or sped-up pacing into later states.
        /// </summary>
        private void OnRockChargeExit(On.EntityStates.TitanMonster.RechargeRocks.orig_OnExit orig, RechargeRocks self)
        {
            if (self.characterBody && self.characterBody.name.Contains("Gold"))
            {
                Animator modelAnimator = self.GetModelAnimator();
                if (modelAnimator)
                {
                    modelAnimator.speed = 1f;
                }
            }
            orig(self);
            if (self.characterBody.name.Contains("Gold"))
            {
                Animator modelAnimator = self.GetModelAnimator();
                if (modelAnimator)
                {
                    modelAnimator.speed = 1f;
                }
            }
        }

        /// <summary>
        /// Runs after orig so the owner fields are already set when a GoldRockController is
        /// attached to gold-owned rocks.
        /// </summary>
        private void OnRockStart(On.RoR2.TitanRockController.orig_Start orig, TitanRockController self)
        {
            orig(self);
            if (self.ownerCharacterBody && self.ownerCharacterBody.name.Contains("Gold"))
            {
                GoldRockController rockController = self.gameObject.AddComponent<GoldRockController>();
                rockController.rockController = self;
                rockController.rockObject = self.gameObject;
                rockController.auriObject = self.owner;
                rockController.auriBody = self.ownerCharacterBody;
                // The FS laser count applies only when the Meridian event state's integer value is
                // exactly 4.
                if (MeridianEventTriggerInteraction.instance != null && (int)MeridianEventTriggerInteraction.instance.meridianEventState == 4)
                {
                    rockController.laserCount = Configs.auriCrownLasersFS;
                }
                else
                {
                    rockController.laserCount = Configs.auriCrownLasers;
                }
                // The starting spin is random within one gap between lasers. For example, with 18
                // lasers this is 0 to 20 degrees, which covers every distinct orientation of the
                // symmetric ring.
                rockController.currentAngle = UnityEngine.Random.Range(0f, 360f / rockController.laserCount);
                self.fireTimer = laserInterval;
            }
        }

        /// <summary>
        /// For gold owners orig is replaced. The rock follows its target, tears down its visuals
        /// once when the target is lost, and drives the lasers. The server path is then called
        /// directly.
        /// </summary>
        private void OnRockUpdate(On.RoR2.TitanRockController.orig_FixedUpdate orig, TitanRockController self)
        {
            if (self.ownerCharacterBody && self.ownerCharacterBody.name.Contains("Gold"))
            {
                if (self.targetTransform)
                {
                    self.foundOwner = true;
                    // SmoothDamp with a 1 s smoothing time eases the rock toward the offset point.
                    // The rock copies the target's rotation at once.
                    self.transform.position = Vector3.SmoothDamp(self.transform.position, self.targetTransform.TransformPoint(targetGoldPosition), ref self.velocity, 1f);
                    self.transform.rotation = self.targetTransform.rotation;
                }
                else if (self.foundOwner)
                {
                    // Clearing foundOwner first makes this teardown run only on the tick when the
                    // target is first lost.
                    self.foundOwner = false;
                    ParticleSystem[] particleSystems = self.GetComponentsInChildren<ParticleSystem>();
                    for (int j = 0; j < particleSystems.Length; j++)
                    {
                        UnityEngine.Object.Destroy(particleSystems[j]);
                    }
                    Light[] lights = self.GetComponentsInChildren<Light>();
                    for (int i = 0; i < lights.Length; i++)
                    {
                        lights[i].enabled = false;
                    }

                    Util.PlaySound("Stop_titanboss_shift_loop", self.gameObject);
                }

                //call this before the rock controller is destroyed on TitanRecharge side of this code
                if (self.gameObject.TryGetComponent<GoldRockController>(out var goldRockController))
                {
                    goldRockController.UpdateLasers(self);
                }
                if (NetworkServer.active)
                {
                    // This call passes through OnRockUpdateServer, which does nothing for gold
                    // owners, so the base rock's server firing never runs for them.
                    self.FixedUpdateServer();
                }
            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// For gold-owned rocks this is deliberately a no-op, because GoldRockController fires the
        /// bullets.
        /// </summary>
        private void OnRockUpdateServer(On.RoR2.TitanRockController.orig_FixedUpdateServer orig, TitanRockController self)
        {
            if (self.ownerCharacterBody && self.ownerCharacterBody.name.Contains("Gold"))
            {

            }
            else
            {
                orig(self);
            }
        }

        /// <summary>
        /// Per-body state for the gold beam, kept between the aim, charge and exit hooks.
        /// </summary>
        public class AurelioniteLaserController : MonoBehaviour
        {
            public Transform modelTransform;
            public Transform muzzleTransform;
            /// <summary>
            /// Written by the aim update and read by the charge update and by the FireGoldLaser
            /// handoff.
            /// </summary>
            public Vector3 laserDirection;
            public float projectileStopwatch = 0f;
            /// <summary>
            /// The number of projectiles per second of charge at attack speed 1. Init overwrites it
            /// from config.
            /// </summary>
            public float projectileFireFrequency = 8f;
            public float baseFireFrequency = 8f;

            public void Init(ChargeMegaLaser self)
            {
                projectileFireFrequency = Configs.auriBeamFrequency;
                modelTransform = self.GetModelTransform();
                if (modelTransform)
                {
                    ChildLocator childLocator = modelTransform.GetComponent<ChildLocator>();
                    if (childLocator)
                    {
                        muzzleTransform = childLocator.FindChild("MuzzleLaser");
                    }
                }
            }
        }

        /// <summary>
        /// Owns the crown's laser objects on one rock. It is created by OnRockStart and driven by
        /// UpdateLasers each fixed tick.
        /// </summary>
        public class GoldRockController : NetworkBehaviour
        {
            public TitanRockController rockController;
            public GameObject rockObject;
            public GameObject auriObject;
            public CharacterBody auriBody;

            /// <summary>
            /// The shared aim before each laser's yaw is applied. Only y changes over time, so the
            /// ring of lasers tilts further downward as the crown runs.
            /// </summary>
            public Vector3 aimDirection = new Vector3(1f, 0.25f, 1f);
            public int laserCount = 18;
            /// <summary>
            /// The extra yaw, in degrees, for the whole ring. It is kept inside one gap between
            /// lasers.
            /// </summary>
            public float currentAngle = 0f;
            /// <summary>
            /// Time since this rock started, compared against startDelay, the damage delay and the
            /// crown duration.
            /// </summary>
            public float stopwatch = 0f;
            public float vfxStopwatch = 0f;
            public float vfxInterval = 1f;
            public bool startedFiring = false;
            public List<GameObject> lasers = new List<GameObject>();
            public List<Transform> laserEnds = new List<Transform>();

            /// <summary>
            /// If the rock controller, the rock object or the owner's object or body is gone, the
            /// lasers and rock are torn down.
            /// </summary>
            public void FixedUpdate()
            {
                if (rockController == null || rockObject == null || auriBody == null || auriObject == null)
                {
                    CleanupAndDestroy();
                }
            }

            public void OnDestroy()
            {
                CleanupAndDestroy();
            }

            /// <summary>
            /// Destroys every laser instance, then the TitanRockController component, then the rock
            /// object.
            /// </summary>
            public void CleanupAndDestroy()
            {
                for (int i = 0; i < lasers.Count; i++)
                {
                    Destroy(lasers[i]);
                }
                if (rockController)
                {
                    Destroy(rockController);
                }
                if (rockObject)
                {
                    Destroy(rockObject);
                }
            }

            public void UpdateLasers(TitanRockController self)
            {
                // Advances by the fixed step because this is called from the rock's FixedUpdate.
                stopwatch += Time.fixedDeltaTime;
                bool fireThisTick = false;

                // Nothing happens until startDelay has passed. After that the lasers track every
                // tick, and damage begins auriCrownDamageDelay later.
                if (stopwatch >= startDelay)
                {
                    if (stopwatch >= Configs.auriCrownDamageDelay + startDelay)
                    {
                        //damage
                        self.fireTimer -= Time.fixedDeltaTime;
                        // Adding the interval keeps the remainder. With a 0.02 s step the timer
                        // goes 0.04, 0.02, 0, so a volley fires every second tick.
                        if (self.fireTimer <= 0f)
                        {
                            fireThisTick = true;
                            self.fireTimer += laserInterval;
                        }
                    }

                    if (stopwatch >= Configs.auriCrownDuration)
                    {
                        CleanupAndDestroy();
                    }

                    Vector3 gun1Pos = self.gameObject.transform.position;
                    float eqAngleGap = 360f / laserCount;
                    // The lasers are created only on the first active tick. Each one is placed
                    // with the same yaw formula the loop below uses every tick.
                    if (!startedFiring)
                    {
                        Quaternion baseRot = Util.QuaternionSafeLookRotation(aimDirection);
                        startedFiring = true;
                        lasers.Clear(); //why..................
                        for (int i = 0; i < laserCount; i++)
                        {
                            lasers.Add(Instantiate(laserPrefab, self.gameObject.transform.position, self.gameObject.transform.rotation));
                            ChildLocator locator = lasers[i].GetComponent<ChildLocator>();
                            // laserEnds stays index-aligned with lasers, so laserEnds[i] is the
                            // end transform of lasers[i].
                            laserEnds.Add(locator.FindChild("LaserEnd"));
                            lasers[i].transform.position = gun1Pos;
                            Quaternion iterRot = Quaternion.AngleAxis(eqAngleGap * i + currentAngle, Vector3.up) * baseRot;
                            Ray laserRay = new Ray(gun1Pos, iterRot * Vector3.forward);
                            lasers[i].transform.rotation = iterRot;
                            if (Util.CharacterRaycast(self.owner, laserRay, out var hitInfo, 2000f, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                            {
                                laserEnds[i].position = hitInfo.point;
                            }
                            else
                            {
                                laserEnds[i].position = laserRay.GetPoint(2000f);
                            }
                        }
                    }


                    // The tilt rates are divided by a tenth of the crown duration, so a longer
                    // crown tilts more slowly. With a duration of 10 the divisor is 1.
                    float tierModifier = Configs.auriCrownDuration / 10f;
                    //rotation only goes down when aiming down, but never up, yes we can do that
                    if (aimDirection.y <= -1f)
                    {
                        // At or below -1, the tilt rate is 0.1*(1 - 2y³). At y = -1 this is 0.3
                        // per second, and it speeds up as y falls further. The spin drops to 0.8
                        // times the configured speed.
                        aimDirection.y -= (0.1f * Time.fixedDeltaTime * (1 - aimDirection.y * aimDirection.y * aimDirection.y * 2f)) / tierModifier;
                        currentAngle += Configs.auriCrownSpinSpeed * Time.fixedDeltaTime / 1.25f;
                        if (currentAngle >= eqAngleGap)
                        {
                            currentAngle -= eqAngleGap;
                        }
                    }
                    else if (aimDirection.y > -0.25f)
                    {
                        // Starting from y = 0.25, the tilt runs at 0.25 per second, so with a
                        // divisor of 1 it reaches -0.25 in 2 seconds while spinning at full speed.
                        aimDirection.y -= 0.25f * Time.fixedDeltaTime / tierModifier;
                        currentAngle += Configs.auriCrownSpinSpeed * Time.fixedDeltaTime;
                        if (currentAngle >= eqAngleGap)
                        {
                            currentAngle -= eqAngleGap;
                        }
                    }
                    else if (aimDirection.y > -0.5f)
                    {
                        aimDirection.y -= (0.15f * Time.fixedDeltaTime / tierModifier);
                        // Dividing by (1 - y/4) slows the spin as the lasers aim lower. At y =
                        // -0.5 the divisor is 1.125.
                        currentAngle += Configs.auriCrownSpinSpeed * Time.fixedDeltaTime / (1 - aimDirection.y / 4f);
                        if (currentAngle >= eqAngleGap)
                        {
                            currentAngle -= eqAngleGap;
                        }
                    }
                    else
                    {
                        // Between -0.5 and -1, the tilt rate grows from 0.2 to 0.3 per second as y
                        // falls.
                        aimDirection.y -= (0.1f * Time.fixedDeltaTime * (1 - aimDirection.y * 2f)) / tierModifier;
                        currentAngle += Configs.auriCrownSpinSpeed * Time.fixedDeltaTime / (1 - aimDirection.y / 4f);
                        if (currentAngle >= eqAngleGap)
                        {
                            currentAngle -= eqAngleGap;
                        }
                    }
                    // All lasers share one tilted base rotation. Each one differs only by its yaw,
                    // which is its index times the gap plus currentAngle.
                    Quaternion currentBaseRot = Util.QuaternionSafeLookRotation(aimDirection);
                    //inaccurate instruments are not feared of danger
                    for (int i = 0; i < laserCount; i++)
                    {
                        lasers[i].transform.position = gun1Pos;
                        float positionOffset = eqAngleGap * i + currentAngle;
                        Quaternion iterRot = Quaternion.AngleAxis(positionOffset, Vector3.up) * currentBaseRot;
                        Ray laserRay = new Ray(gun1Pos, iterRot * Vector3.forward);
                        lasers[i].transform.rotation = iterRot;
                        // The raycast only sets where the beam visual ends, at most 2000 units
                        // away. It ignores the owner and stops on world geometry or precise
                        // hitboxes.
                        if (Util.CharacterRaycast(self.owner, laserRay, out var hitInfo, 2000f, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                        {
                            laserEnds[i].position = hitInfo.point;
                        }
                        else
                        {
                            laserEnds[i].position = laserRay.GetPoint(2000f);
                        }
                        // On damage ticks every laser fires a bullet along the same ray it was
                        // just drawn on.
                        if (fireThisTick) //can we do it?
                        {
                            FireBullet(self, laserRay);
                        }
                    }
                }
            }

            /// <summary>
            /// One zero-spread bullet is fired per laser ray. Damage is the configured multiple of
            /// the owner's damage, with a proc coefficient of 0.1.
            /// </summary>
            private void FireBullet(TitanRockController self, Ray aimRay)
            {
                //blocked by armor like crazy
                DamageTypeCombo damageType = new DamageTypeCombo()
                {
                    damageType = Configs.auriCrownBypassArmor ? DamageType.BypassArmor : DamageType.Generic,
                    damageTypeExtended = DamageTypeExtended.Generic,
                    damageSource = DamageSource.NoneSpecified
                };
                // Tags the hit with the mod's custom damage type so other code can identify hits
                // from these lasers.
                DamageAPI.AddModdedDamageType(ref damageType, DamageTypes.aurelioniteLaser);
                // Only the copy with network authority over the rock fires, so each volley is
                // fired once and not on every client.
                if (self.hasAuthority)
                {
                    BulletAttack bulletAttack = new BulletAttack
                    {
                        owner = self.owner,
                        weapon = self.owner,
                        origin = aimRay.origin,
                        aimVector = aimRay.direction,
                        minSpread = 0f,
                        maxSpread = 0f,
                        bulletCount = 1u,
                        damage = Configs.auriCrownDamage * self.ownerCharacterBody.damage,
                        force = 10f,
                        damageType = damageType,
                        isCrit = Util.CheckRoll(self.ownerCharacterBody.crit, self.ownerCharacterBody.master),
                        muzzleName = "MuzzleLaser",
                        procCoefficient = 0.1f,
                        hitEffectPrefab = null,
                        HitEffectNormal = false,
                        smartCollision = true,
                        radius = 0.5f,
                        maxDistance = 2000f,
                        stopperMask = LayerIndex.world.mask | LayerIndex.entityPrecise.mask,
                        hitMask = LayerIndex.CommonMasks.bullet,
                    };
                    bulletAttack.Fire();
                }
            }
        }
    }
}
