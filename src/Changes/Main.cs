/*
 * Adjusts a boss encounter at load time by editing shared game prefabs and registering new
 * content. Initialize is the entry point and its order matters. It creates the buffs, adds and
 * retunes AI skill drivers, swaps stub shaders in the mod bundle for game shaders, overwrites
 * health, armor and speed on three body prefabs, attaches two per-instance components, registers a
 * DoT and an IL hook, and then builds the feature objects that their Configs flags switch on.
 * StormboundSkillManager locks a skill slot for a while and hands back the stocks and recharge
 * earned during the lock. StormboundKnockbackManager is a per-body state machine that charges and
 * fires a knockback blast when players stay close.
 */
using BepInEx;
using BepInEx.Bootstrap;
using EntityStates.FalseSonBoss;
using EntityStates.Destructible;
using HG;
using KinematicCharacterController;
using MonoMod.Cil;
using R2API;
using RiskOfOptions;
using RoR2;
using RoR2.CharacterAI;
using RoR2.ExpansionManagement;
using RoR2.SurvivorMannequins;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using static RoR2.LightningStormController;
using System.Linq;
using IL.RoR2.Items;
using Mono.Cecil.Cil;
using BepInEx.Configuration;
using RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Changes
{
    /// <summary>
    /// Holds the mod's shared state: static buff definitions, prefab references and mode flags that
    /// other classes read, plus the instance that Initialize fills with feature objects.
    /// </summary>
    public class Main
    {
        public static float strikeSpeed;

        /// <summary>
        /// Each of these is only assigned in Initialize, and the ones behind a Configs flag stay
        /// null when that flag is off.
        /// </summary>
        private CoreChanges coreChanges;
        private FalseSonChanges falseSonChanges;
        private LaserChanges laserChanges;
        private GeodeChanges geodeChanges;
        private AurelioniteChanges aurelioniteChanges;
        private GildedCoastChanges gildedCoastChanges;
        private VoidFieldsChanges voidFieldsChanges;
        private ArtifactOfThunder thunderArtifact;
        private HardModeUnlock hardModeUnlock;
        private EyeOfTheStorm eyeItem;

        public List<LightningStrikePoint> lightningPoints;

        /// <summary>
        /// Assigned by DotAPI.RegisterDotDef in Initialize, so it holds no registered index until
        /// Initialize has run.
        /// </summary>
        public static DotController.DotIndex devastatorDotIndex;

        public RoR2.CharacterAI.AISkillDriver fs2pillarDriver;


        // buffs
        public static BuffDef StormboundDevastatorDebuff;  // Prime Devastator OHKO test

        /// <summary>
        /// These BuffDefs are created in CreateBuffs and read null if accessed before Initialize.
        /// </summary>
        public static BuffDef LaserTargetDebuff;
        public static BuffDef LaserGoldDebuff;
        public static BuffDef LaserCrystalDebuff;
        public static BuffDef FalseSonBossBuff;
        public static BuffDef AuriArmorBuff;
        public static BuffDef GeodeRegenBuff;
        public static BuffDef GeodeSpeedBuff;
        public static BuffDef HiddenLightningInvincibility;
        public static BuffDef ChargingBuff;
        public static BuffDef StormboundParryBuff;
        public BullseyeSearch enemyFinder = new BullseyeSearch();
        /// <summary>
        /// Static counters shared across the mod; nothing in this class writes them.
        /// </summary>
        public static int scalingLevel = 0;
        public static int currentPhase = 0;

        /// <summary>
        /// Static initializers like this block on WaitForCompletion, so the assets load
        /// synchronously the first time Main is touched.
        /// </summary>
        private static GameObject laserPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_Base_Titan.LaserTitanGold_prefab).WaitForCompletion();
        /// <summary>
        /// Read when UpdateSkillDrivers runs and on each pulse, so driver ranges only reflect this
        /// flag as of the last UpdateSkillDrivers call.
        /// </summary>
        public static bool hardMode = false;

        // skins & skills
        private static GameObject fs1BodyPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSonBoss.FalseSonBossBody_prefab).WaitForCompletion();
        /// <summary>
        /// The three body variants get their stats overwritten in Initialize. Because these are
        /// prefabs, every body spawned afterwards inherits the changes.
        /// </summary>
        private static GameObject fs2BodyPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSonBoss.FalseSonBossBodyLunarShard_prefab).WaitForCompletion();
        private static GameObject fs3BodyPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSonBoss.FalseSonBossBodyBrokenLunarShard_prefab).WaitForCompletion();
        /// <summary>
        /// Public so that SetupAIFixes and UpdateSkillDrivers, and other classes, can reach the
        /// three masters' AISkillDriver and BaseAI components.
        /// </summary>
        public static GameObject fs1MasterPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSonBoss.FalseSonBossMaster_prefab).WaitForCompletion();
        public static GameObject fs2MasterPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardMaster_prefab).WaitForCompletion();
        public static GameObject fs3MasterPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardBrokenMaster_prefab).WaitForCompletion();  // Stolen Amalgam
        /// <summary>
        /// Game sprites loaded at static init for the buffs. The mod-bundle sprites below are only
        /// loaded inside CreateBuffs.
        /// </summary>
        private static Sprite crystalIcon = Addressables.LoadAssetAsync<Sprite>(RoR2_DLC2_FalseSon.texEnergizedCoreBuffIcon_png).WaitForCompletion();
        private static Sprite auriIcon = Addressables.LoadAssetAsync<Sprite>(RoR2_DLC2_Elites_EliteAurelionite.texBuffAurelioniteBlessingIcon_png).WaitForCompletion();
        private static Sprite regenIcon = Addressables.LoadAssetAsync<Sprite>(RoR2_Base_Croco.texBuffRegenBoostIcon_tif).WaitForCompletion();
        private static Sprite speedIcon = Addressables.LoadAssetAsync<Sprite>(RoR2_Base_Common.texMovespeedBuffIcon_tif).WaitForCompletion();
        private static Sprite parryIcon;
        private static Sprite targetIcon;
        private static Sprite devastatorIcon;


        /// <summary>
        /// True when BepInEx's chainloader has a plugin registered under this GUID. It is
        /// re-evaluated on every access rather than cached.
        /// </summary>
        internal static bool HasHalcyonKnight => Chainloader.PluginInfos.ContainsKey("Onyx.HalcyonKnight");


        /// <summary>
        /// Must run once, after Configs and Modules.Assets.mainBundle are ready, because nearly
        /// every step reads them.
        /// </summary>
        public void Initialize()
        {
            // Runs first because the DoT registration and the IL hook below use
            // StormboundDevastatorDebuff, which is null until CreateBuffs sets it.
            CreateBuffs();
            SetupAIFixes();

            // Loads the same sprite that CreateBuffs uses for the devastator debuff. A failed load
            // is only logged and the mod icon is left unset.
            Sprite modIcon = Modules.Assets.mainBundle.LoadAsset<Sprite>("Assets/texPrimeDevastatorIconAlt.png");
            if (modIcon == null)
            {
                Log.Error("Asset Load Failed!");
            }
            else
            {
                ModSettingsManager.SetModIcon(modIcon);
            }

            // Materials built against stub shaders are rebound to the real ones. The key is the
            // stub name with StubbedRoR2 replaced by RoR2 and .shader appended, so
            // StubbedRoR2/Base/Shaders/HGStandard is looked up as
            // RoR2/Base/Shaders/HGStandard.shader.
            foreach (Material material in Modules.Assets.mainBundle.LoadAllAssets<Material>())
            {
                if (!material.shader.name.StartsWith("StubbedRoR2")) continue;

                string shaderPath = material.shader.name.Replace("StubbedRoR2", "RoR2") + ".shader";
                Shader shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
                // If no shader is found the stub is kept. renderQueue is saved and restored
                // because assigning a shader can reset the material's queue to the shader's
                // default.
                if (shader)
                {
                    int renderQueue = material.renderQueue;
                    material.shader = shader;
                    material.renderQueue = renderQueue;
                }
            }


            // Health comes from per-phase Configs values, and all three phases share the same
            // armor settings.
            CharacterBody fs1Body = fs1BodyPrefab.GetComponent<CharacterBody>();
            if (fs1Body != null)
            {
                fs1Body.baseMaxHealth = Configs.fsBaseHP1;
                fs1Body.levelMaxHealth = Configs.fsLevelHP1;
                fs1Body.baseArmor = Configs.fsBaseArmor;
                fs1Body.levelArmor = Configs.fsLevelArmor;

            }

            CharacterBody fs2Body = fs2BodyPrefab.GetComponent<CharacterBody>();
            if (fs2Body != null)
            {
                fs2Body.baseMaxHealth = Configs.fsBaseHP2;
                fs2Body.levelMaxHealth = Configs.fsLevelHP2;
                fs2Body.baseArmor = Configs.fsBaseArmor;
                fs2Body.levelArmor = Configs.fsLevelArmor;
                // This multiplies rather than assigns, so running Initialize twice compounds the
                // change: 1.15 × 1.15 ≈ 1.32 times the original speed.
                fs2Body.baseMoveSpeed *= 1.15f;
            }

            CharacterBody fs3Body = fs3BodyPrefab.GetComponent<CharacterBody>();
            if (fs3Body != null)
            {
                fs3Body.baseMaxHealth = Configs.fsBaseHP3;
                fs3Body.levelMaxHealth = Configs.fsLevelHP3;
                fs3Body.baseArmor = Configs.fsBaseArmor;
                fs3Body.levelArmor = Configs.fsLevelArmor;
                fs3Body.baseMoveSpeed *= 1.15f;
            }

            // Masters get the skill-blocking component and bodies get the knockback pulse. Each
            // spawned instance carries its own copy with its own state.
            fs1MasterPrefab.AddComponent<StormboundSkillManager>();
            fs2MasterPrefab.AddComponent<StormboundSkillManager>();
            fs3MasterPrefab.AddComponent<StormboundSkillManager>();

            fs1BodyPrefab.AddComponent<StormboundKnockbackManager>();
            fs2BodyPrefab.AddComponent<StormboundKnockbackManager>();
            fs3BodyPrefab.AddComponent<StormboundKnockbackManager>();

            // Ticks every devastatorDebuffInterval seconds at a 0.1 damage coefficient, tied to
            // StormboundDevastatorDebuff. This call needs the buff created above.
            devastatorDotIndex = DotAPI.RegisterDotDef(Configs.devastatorDebuffInterval, 0.1f, (DamageColorIndex)16, StormboundDevastatorDebuff);
            // The hook is only added when both flags are on, and nothing here removes it.
            if (Configs.devastatorDebuffEnable && Configs.devastatorDebuffVFX) {
                IL.RoR2.CharacterBody.UpdateAllTemporaryVisualEffects += IL_UpdateVisualEffect;
            }



            // Core and boss changes are always built. The others depend on their Configs flag.
            coreChanges = new CoreChanges();
            coreChanges.Initialize();
            falseSonChanges = new FalseSonChanges();
            falseSonChanges.Initialize();
            if (Configs.laserEnable)
            {
                laserChanges = new LaserChanges();
                laserChanges.Initialize();
            }
            if (Configs.geodeEnable)
            {
                geodeChanges = new GeodeChanges();
                geodeChanges.Initialize();
            }
            if (Configs.auriEnable)
            {
                aurelioniteChanges = new AurelioniteChanges();
                aurelioniteChanges.Initialize();
            }
            if (Configs.coastEnable)
            {
                gildedCoastChanges = new GildedCoastChanges();
                gildedCoastChanges.Initialize();
            }
            if (Configs.voidGeodes)
            {
                voidFieldsChanges = new VoidFieldsChanges();
                voidFieldsChanges.Initialize();
            }



            // The hard-mode unlock is set up whatever the config says.
            hardModeUnlock = new HardModeUnlock();
            hardModeUnlock.Init();

            if (Configs.artifactEnable)
            {
                thunderArtifact = new ArtifactOfThunder();
                thunderArtifact.Init();
            }

            if (Configs.eyeEnable)
            {
                eyeItem = new EyeOfTheStorm();
                eyeItem.Init();
            }
        }

        /// <summary>
        /// Adds a custom driver to the phase 2 and phase 3 masters, then retunes the drivers they
        /// already have.
        /// </summary>
        private static void SetupAIFixes()
        {
            // Uses the AI's custom target as move target and stops within 40 units, aiming at that
            // target. Because requireReady is false, the primary skill need not be off cooldown
            // for the driver to be picked.
            Modules.Skills.AISkillDriverData phase2PillarDriver = new()
            {
                masterPrefab = fs2MasterPrefab,
                customName = "moveAroundPillars",
                skillSlot = SkillSlot.Primary,
                requireReady = false,
                maxDistance = 40f,
                targetType = RoR2.CharacterAI.AISkillDriver.TargetType.Custom,
                movementType = RoR2.CharacterAI.AISkillDriver.MovementType.Stop,
                aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtMoveTarget,
                shouldSprint = true,
                desiredIndex = 7,
                driverUpdateTimerOverride = -1f
            };
            Modules.Skills.CreateAISkillDriver(phase2PillarDriver);

            // Identical to the phase 2 driver except that it is attached to the phase 3 master.
            Modules.Skills.AISkillDriverData phase3PillarDriver = new()
            {
                masterPrefab = fs3MasterPrefab,
                customName = "moveAroundPillars",
                skillSlot = SkillSlot.Primary,
                requireReady = false,
                maxDistance = 40f,
                targetType = RoR2.CharacterAI.AISkillDriver.TargetType.Custom,
                movementType = RoR2.CharacterAI.AISkillDriver.MovementType.Stop,
                aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtMoveTarget,
                shouldSprint = true,
                desiredIndex = 7,
                driverUpdateTimerOverride = -1f
            };
            Modules.Skills.CreateAISkillDriver(phase3PillarDriver);

            // Runs after the new drivers are added, although it only matches drivers by the
            // existing names it looks for.
            UpdateSkillDrivers();

            // Only phases 1 and 2 get the faster aim turn rate; phase 3 keeps its prefab value.
            fs1MasterPrefab.GetComponent<BaseAI>().aimVectorMaxSpeed = 360f;
            fs2MasterPrefab.GetComponent<BaseAI>().aimVectorMaxSpeed = 360f;
        }

        /// <summary>
        /// Finds drivers by customName, so a driver whose name doesn't match is left untouched.
        /// Every value is set to a fixed number rather than scaled, so calling this again is
        /// harmless and applies the current hardMode and Configs values.
        /// </summary>
        public static void UpdateSkillDrivers()
        {
            RoR2.CharacterAI.AISkillDriver fs2hangDriver = null;

            var fs1Drivers = fs1MasterPrefab.GetComponents<RoR2.CharacterAI.AISkillDriver>();
            foreach (var driver in fs1Drivers)
            {
                var name = driver.customName;
                // Lets the slam trigger from point blank out to 40 units without line of sight,
                // and ignores the node graph. A -1 override leaves the AI's default reselection
                // timer in place.
                if (name == "FissureSlam" && Configs.slamEnable)
                {
                    driver.minDistance = 0f;
                    driver.maxDistance = 40f;
                    driver.ignoreNodeGraph = true;
                    driver.activationRequiresTargetLoS = false;
                    driver.driverUpdateTimerOverride = -1f;
                }
                // Limits the offering to targets between 30 and 150 units away.
                if (name == "TaintedOffering" && Configs.offeringEnable)
                {
                    driver.minDistance = 30f;
                    driver.maxDistance = 150f;
                }
                if (name == "Corrupted Paths (Step Brothers)")
                {
                    fs2hangDriver = driver;
                }
            }



            // In phase 2 the slam also makes the boss sprint after its target, but it can only be
            // chosen while the target is in line of sight.
            var fs2Drivers = fs2MasterPrefab.GetComponents<RoR2.CharacterAI.AISkillDriver>();
            foreach (var driver in fs2Drivers)
            {
                var name = driver.customName;
                if (name == "FissureSlam" && Configs.slamEnable)
                {
                    driver.minDistance = 0f;
                    driver.maxDistance = 40f;
                    driver.ignoreNodeGraph = true;
                    driver.activationRequiresTargetLoS = false;
                    driver.selectionRequiresTargetLoS = true;
                    driver.movementType = RoR2.CharacterAI.AISkillDriver.MovementType.ChaseMoveTarget;
                    driver.shouldSprint = true;
                    driver.driverUpdateTimerOverride = -1f;
                }
                // This tweak has no config gate. The driver chases the custom move target and
                // keeps its current enemy when it is next reselected.
                if (name == "Follow Last Known Target")
                {
                    driver.moveTargetType = RoR2.CharacterAI.AISkillDriver.TargetType.Custom;
                    driver.aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtMoveTarget;
                    driver.shouldSprint = true;
                    driver.movementType = RoR2.CharacterAI.AISkillDriver.MovementType.ChaseMoveTarget;
                    driver.ignoreNodeGraph = true;
                    driver.resetCurrentEnemyOnNextDriverSelection = false;
                    driver.activationRequiresTargetLoS = false;
                }
                // Hard mode widens the reach to 100 units instead of 60. The 1-second timer
                // override keeps the driver active that long, and noRepeat stops it from being
                // picked twice in a row.
                if (name == "SwatAwayPlayers" && Configs.slamEnable)
                {
                    driver.minDistance = 0f;
                    driver.maxDistance = hardMode ? 100f : 60f;
                    driver.driverUpdateTimerOverride = 1f;
                    driver.noRepeat = true;
                    driver.activationRequiresTargetLoS = false;
                    driver.activationRequiresAimTargetLoS = false;
                    driver.aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtCurrentEnemy;
                    driver.movementType = RoR2.CharacterAI.AISkillDriver.MovementType.ChaseMoveTarget;
                    driver.moveTargetType = RoR2.CharacterAI.AISkillDriver.TargetType.CurrentEnemy;
                    driver.selectionRequiresTargetLoS = false;
                }
                // Both bounds are set to 0, which collapses the driver's distance window to
                // exactly zero.
                if (name == "Corrupted Paths (Step Brothers)")
                {
                    driver.maxDistance = 0f;
                    driver.minDistance = 0f;
                }
                // Holds the rain driver for Configs.rainWindup seconds once it is selected.
                if (name == "Lunar Rain" && Configs.rainEnable)
                {
                    driver.driverUpdateTimerOverride = Configs.rainWindup;
                }
                // Lets the gaze fire at up to 200 units with no line-of-sight check at any stage.
                if (name == "LunarGaze" && Configs.rainEnable)
                {
                    driver.maxDistance = 200f;
                    driver.activationRequiresTargetLoS = false;
                    driver.activationRequiresAimTargetLoS = false;
                    driver.selectionRequiresTargetLoS = false;
                }


            }

            // Phase 3 mirrors phase 2, with three differences: the slam is chosen without line of
            // sight, the swat has its own ranges, and the gaze driver is named LunarGazePlus.
            var fs3Drivers = fs3MasterPrefab.GetComponents<RoR2.CharacterAI.AISkillDriver>();
            foreach (var driver in fs3Drivers)
            {
                var name = driver.customName;
                if (name == "FissureSlam" && Configs.slamEnable)
                {
                    driver.minDistance = 0f;
                    driver.maxDistance = 40f;
                    driver.ignoreNodeGraph = true;
                    driver.activationRequiresTargetLoS = false;
                    driver.selectionRequiresTargetLoS = false;
                    driver.movementType = RoR2.CharacterAI.AISkillDriver.MovementType.ChaseMoveTarget;
                    driver.shouldSprint = true;
                    driver.driverUpdateTimerOverride = -1f;
                }
                if (name == "Follow Last Known Target")
                {
                    driver.moveTargetType = RoR2.CharacterAI.AISkillDriver.TargetType.Custom;
                    driver.aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtMoveTarget;
                    driver.shouldSprint = true;
                    driver.movementType = RoR2.CharacterAI.AISkillDriver.MovementType.ChaseMoveTarget;
                    driver.ignoreNodeGraph = true;
                    driver.resetCurrentEnemyOnNextDriverSelection = false;
                    driver.activationRequiresTargetLoS = false;
                }
                if (name == "SwatAwayPlayers" && Configs.slamEnable)
                {
                    // In hard mode the swat only fires from 30 to 100 units away while standing
                    // still; otherwise it fires from 0 to 70 units while chasing.
                    driver.minDistance = hardMode ? 30f : 0f;
                    driver.maxDistance = hardMode ? 100f : 70f;
                    driver.driverUpdateTimerOverride = 1f;
                    driver.noRepeat = true;
                    driver.activationRequiresTargetLoS = false;
                    driver.activationRequiresAimTargetLoS = false;
                    driver.aimType = RoR2.CharacterAI.AISkillDriver.AimType.AtCurrentEnemy;
                    driver.movementType = hardMode ? RoR2.CharacterAI.AISkillDriver.MovementType.Stop : RoR2.CharacterAI.AISkillDriver.MovementType.ChaseMoveTarget;
                    driver.moveTargetType = RoR2.CharacterAI.AISkillDriver.TargetType.CurrentEnemy;
                    driver.selectionRequiresTargetLoS = false;
                }
                if (name == "Lunar Rain" && Configs.rainEnable)
                {
                    driver.driverUpdateTimerOverride = Configs.rainWindup;
                }
                if (name == "LunarGazePlus" && Configs.rainEnable)
                {
                    driver.maxDistance = 200f;
                    driver.activationRequiresTargetLoS = false;
                    driver.activationRequiresAimTargetLoS = false;
                    driver.selectionRequiresTargetLoS = false;
                }
            }
            // Sets the same aim speed as SetupAIFixes, so it also applies when this method is
            // called on its own.
            fs1MasterPrefab.GetComponent<BaseAI>().aimVectorMaxSpeed = 360f;
            fs2MasterPrefab.GetComponent<BaseAI>().aimVectorMaxSpeed = 360f;
        }

        /// <summary>
        /// Only targetIcon and devastatorIcon are checked. A failed load is only logged, and the
        /// buffs are still created with whatever sprite came back, null included.
        /// </summary>
        private void CreateBuffs()
        {
            parryIcon = Modules.Assets.mainBundle.LoadAsset<Sprite>("Assets/texLaserTargetIcon.png");
            targetIcon = Modules.Assets.mainBundle.LoadAsset<Sprite>("Assets/texLaserTargetIconAlt.png");
            devastatorIcon = Modules.Assets.mainBundle.LoadAsset<Sprite>("Assets/texPrimeDevastatorIconAlt.png");
            if (targetIcon == null || devastatorIcon == null)
            {
                Log.Error("Asset Load Failed!");
            }

            // Each name gets a shared prefix. The positional flags are passed straight to
            // Modules.Buffs.AddNewBuff.
            StormboundDevastatorDebuff = Modules.Buffs.AddNewBuff("BraleriaStormboundDevastatorDebuff", devastatorIcon, Color.white, false, true, false, false, true);
            LaserTargetDebuff = Modules.Buffs.AddNewBuff("BraleriaLaserTargetDebuff", targetIcon, Color.white, true, false, false, false, true);
            LaserCrystalDebuff = Modules.Buffs.AddNewBuff("BraleriaLaserCrystalDebuff", crystalIcon, Color.white, true, false, false, false, true);
            LaserGoldDebuff = Modules.Buffs.AddNewBuff("BraleriaLaserGoldDebuff", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/CritOnUse/texBuffFullCritIcon.tif").WaitForCompletion(), Color.yellow, false, false, false, true, true);
            FalseSonBossBuff = Modules.Buffs.AddNewBuff("BraleriaFalseSonBossBuff", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/CritOnUse/texBuffFullCritIcon.tif").WaitForCompletion(), Color.yellow, false, false, false, true, true);
            AuriArmorBuff = Modules.Buffs.AddNewBuff("BraleriaAuriArmorBuff", auriIcon, Color.white, true, false, false, false, false);
            GeodeRegenBuff = Modules.Buffs.AddNewBuff("BraleriaGeodeRegenBuff", regenIcon, Color.yellow, false, false, false, false, true);
            GeodeSpeedBuff = Modules.Buffs.AddNewBuff("BraleriaGeodeSpeedBuff", speedIcon, Color.yellow, false, false, false, false, true);
            HiddenLightningInvincibility = Modules.Buffs.AddNewBuff("BraleriaHiddenLightningInvincibility", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/CritOnUse/texBuffFullCritIcon.tif").WaitForCompletion(), Color.yellow, false, false, false, true, true);
            ChargingBuff = Modules.Buffs.AddNewBuff("BraleriaChargingBuff", Addressables.LoadAssetAsync<Sprite>("RoR2/Base/CritOnUse/texBuffFullCritIcon.tif").WaitForCompletion(), Color.yellow, false, false, false, true, true);
            StormboundParryBuff = Modules.Buffs.AddNewBuff("BraleriaStormboundParryBuff", parryIcon, Color.white, false, false, false, false, true);
        }

        /// <summary>
        /// Patches CharacterBody.UpdateAllTemporaryVisualEffects so that two existing effect checks
        /// also turn on for bodies carrying StormboundDevastatorDebuff.
        /// </summary>
        public void IL_UpdateVisualEffect(ILContext il)
        {
            ILCursor c = new(il);

            // After the HasBuff(TeslaField) result is on the stack, this pushes the body (ldarg_0
            // in this instance method) and ORs in its devastator check. For example, TeslaField
            // false with the debuff true gives false | true = true, so the tesla visual shows.
            if (c.TryGotoNext(MoveType.After,
                x => x.MatchLdsfld(typeof(RoR2.RoR2Content.Buffs), "TeslaField"),
                x => x.MatchCall(typeof(RoR2.CharacterBody), "HasBuff")
                ))
            {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<CharacterBody, bool>>((self) =>
                {
                    return self.HasBuff(StormboundDevastatorDebuff);
                });
                c.Emit(OpCodes.Or);
            }
            else
            {
                // On a failed match only this site stays unpatched. The cursor does not move, so
                // the second search still starts from the same place.
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }

            // The search continues forward from the first insertion, so this check must appear
            // after the TeslaField one in the method body to be found.
            if (c.TryGotoNext(MoveType.After,
                x => x.MatchLdsfld(typeof(RoR2.DLC3Content.Buffs), "ShockDamageEnergized"),
                x => x.MatchCall(typeof(RoR2.CharacterBody), "HasBuff")
                ))
            {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<CharacterBody, bool>>((self) =>
                {
                    return self.HasBuff(StormboundDevastatorDebuff);
                });
                c.Emit(OpCodes.Or);
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 2 failed!");
            }
        }

        /// <summary>
        /// Sets the alpha on line renderers and particle systems under the object, including the
        /// object itself.
        /// </summary>
        public static void SetAlpha(GameObject thingToColor, float alpha)
        {
            foreach (LineRenderer lines in thingToColor.GetComponentsInChildren<LineRenderer>())
            {
                Color startColor = lines.startColor;
                startColor.a = alpha;
                lines.startColor = startColor;
                Color endColor = lines.endColor;
                endColor.a = alpha;
                lines.endColor = endColor;
            }
            // MainModule is a struct, but its setters write through to the particle system. Only
            // colorMin is kept, so a start color defined as a range or gradient becomes one
            // constant color.
            foreach (ParticleSystem particles in thingToColor.GetComponentsInChildren<ParticleSystem>())
            {
                ParticleSystem.MainModule main = particles.main;
                Color color = main.startColor.colorMin;
                color.a = alpha;
                main.startColor = new ParticleSystem.MinMaxGradient(color);
                ParticleSystem.TrailModule trails = particles.trails;
                // Trails are only recolored when enabled, and their color over lifetime collapses
                // to a single color in the same way.
                if (trails.enabled)
                {
                    Color trailColor = trails.colorOverLifetime.colorMin;
                    trailColor.a = alpha;
                    trails.colorOverLifetime = new ParticleSystem.MinMaxGradient(trailColor);
                }
            }
            foreach (Light lights in thingToColor.GetComponentsInChildren<Light>())
            {
                Color lightColor = lights.color;
                lightColor.a = alpha;
            }
        }

        /// <summary>
        /// Logs every component on the object and its children. GetComponentsInChildren skips
        /// inactive children by default.
        /// </summary>
        public static void DumpComponents(GameObject gameObject)
        {
            foreach (Component c in gameObject.GetComponentsInChildren<Component>())
            {
                Log.Message(c);
            }
        }

        /// <summary>
        /// Lets other code lock a boss skill slot for a while, then returns the stocks it held plus
        /// any it would have recharged during the lock. Slot indices follow RegisterSkills: 0
        /// primary, 1 secondary, 2 utility, 3 special.
        /// </summary>
        public class StormboundSkillManager : MonoBehaviour
        {
            public GenericSkill[] skills = new GenericSkill[] { new(), new(), new(), new() };
            /// <summary>
            /// The per-slot arrays are indexed 0 to 3 alongside skills. timers holds the lock time
            /// left and stocks the saved max stock. blocks marks locked slots, ready counts stocks
            /// owed and recharge accumulates recharge time.
            /// </summary>
            public float[] timers = new float[4];
            public float[] durations = new float[4];
            public int[] stocks = new int[] { 1, 1, 1, 1 };
            public bool[] blocks = new bool[4];
            public int[] ready = new int[4];
            public float[] recharge = new float[4];
            /// <summary>
            /// For each locked slot, the lock timer and the recharge total advance by the same
            /// tick. The slot unlocks on the first tick after the timer reaches zero or below.
            /// </summary>
            public void FixedUpdate()
            {
                for (int i = 0; i < 4; i++)
                {
                    if (blocks[i])
                    {
                        if (timers[i] > 0)
                        {
                            timers[i] -= Time.fixedDeltaTime;
                            recharge[i] += Time.fixedDeltaTime;
                        }
                        else UnblockSkill(i);
                    }
                }
            }

            /// <summary>
            /// The default 4 registers all four slots, 0 to 3 registers only that slot, and any
            /// other value registers nothing.
            /// </summary>
            public void RegisterSkills(SkillLocator locator, int index = 4)
            {
                if (index == 0 || index == 4) skills[0] = locator.primary;
                if (index == 1 || index == 4) skills[1] = locator.secondary;
                if (index == 2 || index == 4) skills[2] = locator.utility;
                if (index == 3 || index == 4) skills[3] = locator.special;
            }

            /// <summary>
            /// index must be 0 to 3. A duration of zero or less returns after the registration
            /// attempt without locking anything.
            /// </summary>
            public void BlockSkill(int index, float duration, SkillLocator locator)
            {
                if (skills[index] == null)
                {
                    Log.Message("invalid skill, attempting to register.");
                    RegisterSkills(locator, index);
                    if (skills[index] == null)
                    {
                        Log.Message("register failed, skill does not exist.");
                        return;
                    }
                }
                if (duration <= 0)
                {
                    return;
                }
                // The snapshot is only taken on the first lock. A repeated call while locked keeps
                // the original max stock and stock count, and only extends the timer.
                if (!blocks[index])
                {
                    blocks[index] = true;
                    ready[index] = 0;
                    // The recharge total starts from the current stopwatch, so partial progress
                    // made before the lock still counts.
                    recharge[index] = skills[index].rechargeStopwatch;
                    stocks[index] = skills[index].maxStock;
                    if (skills[index].stock >= 1) ready[index] = skills[index].stock;
                    // With max stock forced to 0 and every stock removed, the skill cannot be used
                    // until UnblockSkill restores it.
                    skills[index].OverrideMaxStock(0);
                    skills[index].RemoveAllStocks();
                    skills[index].rechargeStopwatch = 0f;
                }

                // Keeps the longer of the two durations. With 2 s left, a call with 5 s sets the
                // timer to 5, but a call with 1 s leaves it at 2.
                timers[index] = Mathf.Max(duration, timers[index]);
            }
            /// <summary>
            /// Restores the saved max stock and turns accumulated recharge into stocks. Example: a
            /// 4 s interval, 1 of 2 stocks and a stopwatch of 1 s, then a 10 s lock. recharge
            /// reaches 11, so two stocks are earned (ready = 3, recharge = 3). stock becomes min(2,
            /// 3) = 2, which is full, so the stopwatch is set to 0.
            /// </summary>
            public void UnblockSkill(int index)
            {
                if (skills[index] == null)
                {
                    Log.Message("invalid skill");
                    return;
                }

                skills[index].OverrideMaxStock(stocks[index]);
                if (recharge[index] >= skills[index].CalculateFinalRechargeInterval())
                {
                    //add 1 stock for each full recharge, methods serversided :(
                    for (int i = 1; recharge[index] >= skills[index].CalculateFinalRechargeInterval(); i++)
                    {
                        ready[index]++;
                        recharge[index] -= skills[index].CalculateFinalRechargeInterval();
                    }
                }
                // With nothing owed, stock is left as it was after the lock cleared it.
                if (ready[index] > 0)
                {
                    skills[index].stock = Math.Min(stocks[index], ready[index]);
                }
                // Leftover recharge only carries over while the skill is below max. A full skill
                // gets a zeroed stopwatch and its stock is clamped to max.
                if (skills[index].stock < skills[index].maxStock) skills[index].rechargeStopwatch = recharge[index];
                if (skills[index].stock >= skills[index].maxStock)
                {
                    skills[index].rechargeStopwatch = 0f;
                    skills[index].stock = skills[index].maxStock;
                }
                // Clears all bookkeeping so the next BlockSkill takes a fresh snapshot.
                blocks[index] = false;
                recharge[index] = 0f;
                timers[index] = 0f;
                ready[index] = 0;
            }
        }
        /// <summary>
        /// Each boss body runs a three-state pulse. While asleep it builds up time while a living
        /// player-controlled enemy is within pulseDetection. After pulseTimer it charges for
        /// pulseDelay with EnergizedCore and a growing effect, then fires a blast, then cools down
        /// for pulseCooldown.
        /// </summary>
        public class StormboundKnockbackManager : MonoBehaviour
        {
            public float stopwatch;
            public float delayTime;
            /// <summary>
            /// 0 is sleeping, 1 is charging, 2 is cooling down.
            /// </summary>
            public int chargingState = 0;
            /// <summary>
            /// chargePrefab is never assigned in this class, so it must be set before the first
            /// charge, since Instantiate receives it directly.
            /// </summary>
            public GameObject chargeObject;
            public static GameObject chargePrefab;
            /// <summary>
            /// Created once by the first instance to start and shared by all of them afterwards.
            /// </summary>
            public static GameObject explosionPrefab;
            public CharacterBody body;
            public SphereSearch sphereSearch;
            /// <summary>
            /// While positive, the pulse is suspended and reset each tick, and this counts down by
            /// the tick length.
            /// </summary>
            public float blockCharge;
            /// <summary>
            /// The starting scale of the charge effect, kept so the growth formula can add to it.
            /// </summary>
            public float scale;


            /// <summary>
            /// applyScale is enabled on the clone so that EffectData.scale, set to pulseRadius when
            /// the pulse fires, sizes the effect.
            /// </summary>
            public void Start()
            {
                sphereSearch = new();

                if (explosionPrefab == null)
                {
                    //create pretty explosion
                    explosionPrefab = PrefabAPI.InstantiateClone(LunarRain.rainCrashEffectPrefab, "StormboundKnockbackPulseFX");
                    explosionPrefab.GetComponent<EffectComponent>().applyScale = true;
                }
                body = gameObject.GetComponent<CharacterBody>();
            }

            public void FixedUpdate()
            {
                // Any failing condition sends control to the reset branch, which discards a charge
                // in progress.
                if (body != null && Configs.pulseEnable && blockCharge <= 0f)
                {
                    if (chargingState <= 0) //sleeping
                    {
                        bool found = false;
                        // The pooled list is returned right after the scan, so nothing may keep a
                        // reference to it.
                        List<HurtBox> list = CollectionPool<HurtBox, List<HurtBox>>.RentCollection();

                        // Collects hurtboxes around the body, one per entity, and keeps only those
                        // on teams hostile to the body's team.
                        sphereSearch.mask = LayerIndex.entityPrecise.mask;
                        sphereSearch.origin = body.transform.position;
                        sphereSearch.radius = Configs.pulseDetection;
                        sphereSearch.RefreshCandidates();

                        TeamMask enemyTeams = TeamMask.GetEnemyTeams(body.teamComponent.teamIndex);
                        sphereSearch.FilterCandidatesByDistinctHurtBoxEntities();
                        sphereSearch.FilterCandidatesByHurtBoxTeam(enemyTeams);

                        sphereSearch.GetHurtBoxes(list);
                        sphereSearch.ClearCandidates();
                        HurtBox[] results = sphereSearch.RefreshCandidates().GetHurtBoxes();

                        foreach (HurtBox hurtBox in list)
                        {
                            // Only living, player-controlled bodies count; hostile AI in range
                            // does not start a charge.
                            if (hurtBox.healthComponent && hurtBox.healthComponent.body && hurtBox.healthComponent.body.isPlayerControlled && hurtBox.healthComponent.health > 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        CollectionPool<HurtBox, List<HurtBox>>.ReturnCollection(list);
                        // Time near players adds and time away subtracts, and the clamp below
                        // stops it at 0. With pulseTimer 2 s, 1.5 s near then 0.5 s away leaves
                        // 1.0 s, so 1 more second is needed.
                        if (found)
                        {
                            stopwatch += Time.fixedDeltaTime;
                            if (stopwatch >= Configs.pulseTimer)
                            {
                                // start charging
                                chargingState = 1;
                                body.AddBuff(DLC2Content.Buffs.EnergizedCore);
                                stopwatch = 0f;
                                delayTime = Configs.pulseDelay;
                                chargeObject = Instantiate(chargePrefab, body.transform);
                                // The timer matches the charge delay, so the effect expires at
                                // detonation even if it is not destroyed explicitly.
                                RoR2.DestroyOnTimer destroyer = chargeObject.GetComponent<DestroyOnTimer>();
                                if (destroyer != null)
                                {
                                    destroyer.duration = delayTime;
                                }
                                // If pulseRadius were 40 and explosionRadius 10, this gives 40 /
                                // 20 = 2.
                                scale = Configs.pulseRadius / (2.0f * LunarRainDeathState.explosionRadius);
                                chargeObject.transform.localScale = new(scale, scale, scale);
                            }
                        }
                        else stopwatch -= Time.fixedDeltaTime;
                    }
                    else if (chargingState == 1) // if charging
                    {
                        stopwatch += Time.fixedDeltaTime;
                        // update particles
                        if (chargeObject != null)
                        {
                            chargeObject.transform.position = body.transform.position;
                            // This grows linearly from scale at the start to pulseRadius / (2 ×
                            // explosionRadius) + scale = 2 × scale at detonation, so the effect
                            // doubles in size over the charge.
                            float appropriateScale = Configs.pulseRadius * (stopwatch / (delayTime * 2.0f)) / LunarRainDeathState.explosionRadius + scale;
                            chargeObject.transform.localScale = new(appropriateScale, appropriateScale, appropriateScale);
                        }

                        // if charge complete, destroy, deal damage, and start cooldown
                        if (stopwatch >= delayTime)
                        {
                            // Removes the buff added when charging began, so it lasts exactly the
                            // charge time.
                            body.RemoveBuff(DLC2Content.Buffs.EnergizedCore);
                            if (explosionPrefab != null)
                            {
                                // Passing true transmits the effect to clients.
                                EffectManager.SpawnEffect(explosionPrefab, new EffectData()
                                {
                                    origin = body.transform.position,
                                    scale = Configs.pulseRadius
                                }, true);
                            }

                            // Deals the same damage at any distance within pulseRadius, since
                            // there is no falloff, and pushes targets upward on top of the base
                            // force.
                            BlastAttack blast = new()
                            {
                                attacker = body.gameObject,
                                attackerFiltering = AttackerFiltering.NeverHitSelf, // Prevent false son from dying
                                baseDamage = body.damage * Configs.pulseDamage,
                                radius = Configs.pulseRadius,
                                falloffModel = BlastAttack.FalloffModel.None,
                                procCoefficient = 1f,
                                teamIndex = TeamIndex.Monster,
                                damageColorIndex = DamageColorIndex.Item,
                                damageType = (DamageType)131072,
                                position = body.transform.position,
                                baseForce = Configs.pulseForce,
                                bonusForce = new Vector3(0, 100, 0)
                            };
                            blast.damageType.damageTypeExtended = (DamageTypeExtended)8192;
                            // Also tags the blast with the mod's stormboundLunarRuin damage type.
                            DamageAPI.AddModdedDamageType(blast, Modules.DamageTypes.stormboundLunarRuin);
                            blast.Fire();

                            // Reads MeridianEventTriggerInteraction.instance.arenaCenter directly,
                            // so in hard mode that instance must exist whenever a pulse fires.
                            if (Main.hardMode && Configs.thunderPulseFissures > 0)
                            {
                                body.StartCoroutine(FalseSonChanges.FireFissureColumn(body.transform.position, MeridianEventTriggerInteraction.instance.arenaCenter.position, body, 0f, Configs.thunderPulseFissures, false));
                            }


                            // The stopwatch is reused for the cooldown, so it is zeroed here.
                            chargingState = 2;
                            stopwatch = 0f;
                        }
                    }
                    else if (chargingState == 2) // in cooldown
                    {
                        stopwatch += Time.fixedDeltaTime;
                        if (stopwatch >= Configs.pulseCooldown)
                        {
                            chargingState = 0;
                            stopwatch = 0f;
                        }
                    }
                    // Keeps the asleep-state decay from going negative; in the other states it
                    // only grows.
                    stopwatch = Mathf.Max(0f, stopwatch);

                }
                else
                {
                    // reset displays, stopwatch
                    stopwatch = 0;
                    // Runs on every tick while suspended. Progress is lost, and the effect and
                    // buff are cleared even if no charge was active.
                    chargingState = 0;
                    if (blockCharge > 0f) { blockCharge -= Time.fixedDeltaTime; }
                    if (chargeObject != null) { Destroy(chargeObject); }
                    if (body) { body.RemoveBuff(DLC2Content.Buffs.EnergizedCore); }
                }
            }
        }
    }
}
