/*
 * Rebalances the False Son boss fight on the meridian stage and several stage systems around it,
 * using On./IL. hooks, event subscriptions and one MonoMod Hook, all registered in Initialize.
 * OnTakeDamage gives each custom damage type its own effect before the normal damage code runs;
 * IL_TakeDamageProcess rewrites the lunar ruin bonus, the adaptive armor cap and a damage cap
 * inside that same method. The phase hooks share static state on Main (currentPhase, scalingLevel,
 * strikeSpeed, hardMode), which other classes read. OnRunStart finds the boss SkillDefs and sets
 * their cooldowns, and OnRunEnd resets hard mode. Scene director hooks guarantee or reweight
 * Halcyonite shrines, scale meridian spawns and money, and swap portals.
 */
using R2API;
using StormboundFalseSon.Modules;
using RoR2.PostProcessing;
using RoR2.Orbs;
using UnityEngine.AddressableAssets;
using UnityEngine;
using RoR2;
using EntityStates;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System;
using RoR2.Projectile;
using MonoMod.RuntimeDetour;
using RoR2.Skills;
using EntityStates.MeridianEvent;
using EntityStates.ShrineRebirth;
using EntityStates.LightningStorm;
using RoR2BepInExPack.GameAssetPathsBetter;
using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using UnityEngine.Networking;
using HarmonyLib;
using EntityStates.FalseSonBoss;

namespace StormboundFalseSon.Changes
{
    public class CoreChanges
    {
        /// <summary>
        /// Crystal explosion VFX played on each tick of the devastator DoT in
        /// GlobalEventManager_onServerDamageDealt. Like the other assets below, it is loaded
        /// synchronously when the class is first used.
        /// </summary>
        public static GameObject devastatorEffect = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_DLC2_Elites_EliteBead.EliteBeadCrystalExplosionVFX_prefab).WaitForCompletion();
        /// <summary>
        /// Keeps the MonoMod Hook objects made in Initialize. So far that is only the GiveMoney
        /// hook, which needs reflection because the generated On. events are not used for it.
        /// </summary>
        public static List<Hook> hooks = new List<Hook>();

        public static SceneDef meridianDef = Addressables.LoadAssetAsync<SceneDef>(GameAssetPathsBetter.RoR2_DLC2_meridian.meridian_asset).WaitForCompletion();
        /// <summary>
        /// Portal card put into Halcyonite shrine portal spawners from the fifth stage of a loop
        /// on; see OnHalcyoniteShrineAwake.
        /// </summary>
        public static InteractableSpawnCard colossusPortalCard = Addressables.LoadAssetAsync<InteractableSpawnCard>(GameAssetPathsBetter.RoR2_DLC2.iscColossusPortal_asset).WaitForCompletion();
        /// <summary>
        /// Void portal spawned in place of the rebirth shrine portal outside stages 2 to 4 of a
        /// loop; see OnSpawnACPortal.
        /// </summary>
        public static InteractableSpawnCard voidPortalCard = Addressables.LoadAssetAsync<InteractableSpawnCard>(GameAssetPathsBetter.RoR2_DLC1_PortalVoid.iscVoidPortal_asset).WaitForCompletion();
        public static GameObject lightningPredictionPrefab = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikePredictionEffect_prefab).WaitForCompletion();
        public static Material lightningMat1 = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.matLightningPrediction1_mat).WaitForCompletion();
        public static Material lightningMat2 = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.matLightningPrediction2_mat).WaitForCompletion();
        public static Material killingMat = Addressables.LoadAssetAsync<Material>(GameAssetPathsBetter.RoR2_Base_Common_VFX.matDistortion_mat).WaitForCompletion();
        /// <summary>
        /// Effect spawned by HandleSecondaryWarning as the second warning before a lightning
        /// strike.
        /// </summary>
        public static GameObject lightningWarningEffect;

        /// <summary>
        /// Boss SkillDefs found by OnRunStart. They are static and filled only while null, so after
        /// the first run they keep pointing at the same catalog entries.
        /// </summary>
        public static SkillDef slamSkill = null;
        public static SkillDef dashSkill = null;
        public static SkillDef offeringSkill = null;
        public static SkillDef rainSkill = null;
        public static SkillDef laserSkill = null;
        public static SkillDef laserPlusSkill = null;
        public static SkillDef devastatorSkill = null;

        /// <summary>
        /// Subscribes every hook once. Hooks gated by a config value (lightning warning FX,
        /// Halcyonite stage 5, reduced lightning) are decided here only, so later config changes do
        /// not add or remove them until the next start.
        /// </summary>
        public void Initialize() {
            // Format token for boss dialogue. {0} is replaced by the spoken line; the colour and
            // size tags wrap the whole text.
            LanguageAPI.Add("FALSESONBOSS_DIALOGUE_FORMAT", "<color=#73ffab><size=120%>False Son: {0}</color></size>");
            // The On. hook runs around the whole method, including the IL edits from
            // IL_TakeDamageProcess below, so custom damage types are rewritten first and the
            // edited code then sees the final info.damage.
            On.RoR2.HealthComponent.TakeDamageProcess += OnTakeDamage;
            RoR2.GlobalEventManager.onServerDamageDealt += GlobalEventManager_onServerDamageDealt;
            IL.RoR2.HealthComponent.TakeDamageProcess += IL_TakeDamageProcess;
            On.RoR2.CharacterBody.OnBuffFinalStackLost += OnDevastatorCleanse;
            RoR2.Run.onRunStartGlobal += OnRunStart;
            RoR2.Run.onRunDestroyGlobal += OnRunEnd;
            IL.RoR2.GlobalEventManager.ProcessHitEnemy += LunarRuinDotFix;
            On.RoR2.SetStateOnHurt.SetFrozen += OnSetFrozen;
            RoR2.SceneDirector.onPrePopulateSceneServer += OnPrePopulateMeridian;
            On.RoR2.MeridianEventLightningTrigger.Start += OnMeridianTriggerStart;
            // GiveMoney is looked up by name with the (uint, bool) overload so the Hook binds to
            // that signature; the delegate type must match it exactly, with the original method as
            // the first parameter.
            MethodInfo giveMoneyMethod = AccessTools.Method(typeof(CharacterMaster), "GiveMoney", new Type[] { typeof(uint), typeof(bool) });
            hooks.Add(new Hook(giveMoneyMethod, new Action<Action<CharacterMaster, uint, bool>, CharacterMaster, uint, bool>(OnGiveMoney)));
            
            On.RoR2.GeodeController.OnInteractionBegin += OnGeodeInteract;

            On.EntityStates.LightningStorm.LightningStormState.ValidatePlayerCharacterMasterController += OnValidatePlayerMaster;

            //CurrentPhaseStuff
            On.EntityStates.MeridianEvent.FSBFPhaseBaseState.FixedUpdate += OnFSBFPhaseUpdate;
            On.EntityStates.MeridianEvent.FSBFPhaseBaseState.OnBossGroupDefeated += OnFSBFBossGroupDefeated;

            On.EntityStates.MeridianEvent.Phase1.OnEnter += OnPhase1Enter;
            On.EntityStates.MeridianEvent.Phase1.FixedUpdate += OnPhase1Update;

            On.EntityStates.MeridianEvent.Phase2.OnEnter += OnPhase2Enter;
            On.EntityStates.MeridianEvent.Phase3.OnEnter += OnPhase3Enter;
            On.EntityStates.MeridianEvent.Phase3.OnBossGroupDefeated += OnPhase3Finish;
            On.RoR2.MeridianEventTriggerInteraction.HandleFSBFPhase2State += OnPhase2State;

            if (Configs.lightningWarningFX) {
                On.RoR2.LightningStrikeInstance.HandleWarning += OnHandleWarning;
            }

            On.RoR2.SceneDirector.PopulateScene += OnPopulateScene;
            On.RoR2.SceneDirector.GenerateInteractableCardSelection += OnGenerateInteractableCardSelection;

            if (Configs.halcyonStage5) On.RoR2.HalcyoniteShrineInteractable.Awake += OnHalcyoniteShrineAwake;

            On.EntityStates.ShrineRebirth.RebirthOrPortalChoice.OnEnter += OnRebirthPortalEnter;

            On.EntityStates.ShrineRebirth.ShrineRebirthEntityStates.SpawnACPortal += OnSpawnACPortal;

            IL.EntityStates.FalseSonBoss.SkyJumpDeathState.GiveColossusItem += IL_GiveColossusItem;

            // Edits the two default meridian lightning pattern assets in memory, so every later
            // use of these patterns in this session spaces individual strikes 0.6 seconds apart.
            if (Configs.meridianReduceLightning) {
                var pattern = Addressables.LoadAssetAsync<LightningStrikePattern>("RoR2/DLC2/meridian/DisableSkillsLightning/Default Lightning Pattern.asset").WaitForCompletion();
                if (pattern) {
                    pattern.timeBetweenIndividualStrikes = 0.6f;
                }

                var pattern2 = Addressables.LoadAssetAsync<LightningStrikePattern>("RoR2/DLC2/meridian/DisableSkillsLightning/Default Lightning Pattern_v2.asset").WaitForCompletion();
                if (pattern2) {
                    pattern2.timeBetweenIndividualStrikes = 0.6f;
                }
            }
        }

        /// <summary>
        /// Storm values used in hard mode when a phase starts. The StrikeInterval values set both
        /// how often strikes happen and how long a strike point lasts; the AmbientStrikeSpeed
        /// values set the warning duration, which shortens from 2 to 1.2 seconds as the phases go
        /// on.
        /// </summary>
        public float phase1StrikeInterval = 3.5f;
        public float phase2StrikeInterval = 5.5f;
        public float phase3StrikeInterval = 6f;
        public float phase1AmbientStrikeSpeed = 2f;
        public float phase2AmbientStrikeSpeed = 1.5f;
        public float phase3AmbientStrikeSpeed = 1.2f;

        private void KILLGearboxLightning() {
            foreach (Component component in lightningPredictionPrefab.GetComponentsInChildren(typeof(Component))) {
                if (component.ToString().Contains("LightningRibbon")) {
                    UnityEngine.Object.Destroy(component);
                }
            }

            Main.DumpComponents(lightningPredictionPrefab);

            Color[] clearColors = new Color[1] { new Color(0f, 0f, 0f, 0f) };
            lightningMat1.SetColorArray(0, clearColors);
            lightningMat1.SetColorArray(1, clearColors);
            lightningMat1.SetColorArray(2, clearColors);
            lightningMat1.SetColorArray(3, clearColors);

            Log.Message(lightningMat1.color);
            Log.Message(lightningMat2.color);

            lightningMat2.SetColorArray(0, clearColors);
            lightningMat2.SetColorArray(1, clearColors);
            lightningMat2.SetColorArray(2, clearColors);
            lightningMat2.SetColorArray(3, clearColors);
        }

        /// <summary>
        /// Applies the custom damage types in a fixed order, and several can act on one hit. A
        /// lunar rain shard is any body whose base name token contains LUNARRAINSHARD. allowOrig
        /// set to false skips the original method entirely, so no damage, death or on-hit logic
        /// runs for that hit.
        /// </summary>
        private void OnTakeDamage(On.RoR2.HealthComponent.orig_TakeDamageProcess orig, HealthComponent self, DamageInfo info) {
            bool isLunarRainShard = false;
            bool allowOrig = true;

            if (self.body && self.body.baseNameToken.Contains("LUNARRAINSHARD")) {
                isLunarRainShard = true;
            }

            // A hit marked with the Eye of the Storm immunity type does nothing to a body that
            // holds at least one Eye of the Storm item.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundEyeOfTheStormImmunity) && self.body) {
                if (self.body.inventory && self.body.inventory.GetItemCountEffective(EyeOfTheStorm.eyetemDef) > 0) {
                    info.damage = 0f;
                    info.rejected = true;
                    allowOrig = false;
                }
            }

            // Storm lightning and lunar ruin hits add one lunar ruin stack for 420 seconds to any
            // body that is not a shard. A hit carrying both types still adds only one stack here,
            // because the two checks are joined by OR.
            if ((R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundLightning) || R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundLunarRuin)) && self.body && !isLunarRainShard) {
                self.body.AddTimedBuff(RoR2.DLC2Content.Buffs.lunarruin, 420f);
            }
            // Shards take no damage from lunar ruin hits, but the original still runs with zero
            // damage.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundLunarRuin) && self.body) {
                if (isLunarRainShard) {
                    info.damage = 0;
                }
            }

            // Laser hits: a HiddenInvincibility target rejects the hit, and shards take 10
            // percent. Other bodies take full damage at most once per second: the first hit adds
            // the 1 second gold debuff, and later hits zero their damage while it lasts.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.aurelioniteLaser) && self.body) {
                if (!self.body.HasBuff(RoR2.RoR2Content.Buffs.HiddenInvincibility)) {
                    if (isLunarRainShard) {
                        info.damage *= 0.1f;
                    } else {
                        if (self.body.HasBuff(Main.LaserGoldDebuff)) {
                            info.damage = 0;
                        } else {
                            self.body.AddTimedBuff(Main.LaserGoldDebuff, 1f);
                        }
                    }
                } else {
                    info.rejected = true;
                }
            }

            // Storm lightning deals a share of full combined health rather than its own damage.
            // For example, with lightningDamage 0.5, scalingMult 1.2 and scalingLevel 2 the
            // multiplier is 0.5 × (1 + 2 × 0.2) = 0.7, so 70 percent of full health. The 0.2
            // second hidden invincibility then rejects any other lightning hit in that window.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundLightning) && self.body) {
                if (!self.body.HasBuff(RoR2.RoR2Content.Buffs.HiddenInvincibility) && !self.body.HasBuff(Main.HiddenLightningInvincibility)) {
                    float lightningMult = Configs.lightningDamage;
                    if (Configs.lightningDamageScaling) {
                        lightningMult *= 1 + (Main.scalingLevel) * (Configs.scalingMult - 1);
                    }
                    info.damage = self.fullCombinedHealth * lightningMult;
                    self.body.AddTimedBuff(Main.HiddenLightningInvincibility, 0.2f);
                } else {
                    info.rejected = true;
                }

            }

            // Crystal laser hits stack a debuff on shards, capped at 5 stacks through the
            // max-stacks argument. Hits deal nothing until the fifth stack, then deal ten times
            // full health, which destroys the shard. Any other body rejects these hits and skips
            // the original.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundLaserCrystal)) {
                if (isLunarRainShard) {
                    self.body.AddTimedBuff(Main.LaserCrystalDebuff, 200f, 5);
                    if (self.body.GetBuffCount(Main.LaserCrystalDebuff) >= 5) {
                        info.damage = self.fullCombinedHealth * 10;
                    } else {
                        info.damage = 0;
                    }
                } else {
                    info.damage = 0;
                    info.rejected = true;
                    allowOrig = false;
                }
            }

            // Devastator crystals destroy a shard outright and turn its health bar on. Any other
            // body gets two lunar ruin stacks instead, and damage goes on unchanged.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundDevastatorCrystal)) {
                if (isLunarRainShard) {
                    info.damage = self.fullCombinedHealth * 10;
                    self.dontShowHealthbar = false;
                } else {
                    self.body.AddTimedBuff(DLC2Content.Buffs.lunarruin, 420f);
                    self.body.AddTimedBuff(DLC2Content.Buffs.lunarruin, 420f);
                }
            }

            // Gaze laser hits mark non-shard bodies with the target debuff (up to 10 stacks, 2
            // seconds) and add one lunar ruin stack, or two when Main.currentPhase is 3. Shards
            // take nothing.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundLaser) && self.body) {
                if (!isLunarRainShard) {
                    self.body.AddTimedBuff(Main.LaserTargetDebuff, 2f, 10);
                    self.body.AddTimedBuff(DLC2Content.Buffs.lunarruin, 420f);
                    if (Main.currentPhase == 3) {
                        self.body.AddTimedBuff(DLC2Content.Buffs.lunarruin, 420f);
                    }
                } else {
                    info.damage = 0;
                }
            }

            // Targeting hits only add the target debuff to non-shards. The hit is always rejected
            // and the original skipped, so it deals no damage and triggers no on-hit effects.
            if (R2API.DamageAPI.HasModdedDamageType(info, DamageTypes.stormboundLaserTargeting) && self.body) {
                if (!isLunarRainShard) {
                    self.body.AddTimedBuff(Main.LaserTargetDebuff, 2f, 10);
                }
                info.damage = 0f;
                info.rejected = true;
                allowOrig = false;
            }

            // An attacker carrying the devastator debuff deals scaled damage to the boss (shown in
            // the heal damage colour) or to bodies that have a StormboundHalcyonite component.
            // This is applied last, so it scales the damage the branches above have already set.
            if (info.attacker != null && self.body) {
                var attackerBody = info.attacker.GetComponent<CharacterBody>();
                if (attackerBody != null && attackerBody.HasBuff(Main.StormboundDevastatorDebuff)) {
                    if (self.body.HasBuff(Main.FalseSonBossBuff)) {
                        info.damage *= Configs.devastatorDebuffFSMult;
                        info.damageColorIndex = DamageColorIndex.Heal;
                    } else {
                        var halcyonite = self.body.gameObject.GetComponent<StormboundHalcyonite>();
                        if (halcyonite != null) {
                            info.damage *= Configs.devastatorDebuffHalcMult;
                        }
                    }
                }
            }

            if (allowOrig) {
                orig(self, info);
            }
        }

        /// <summary>
        /// When the last devastator debuff stack falls off, the skills-disabled screen effect is
        /// ended, and the health component's screen damage calculator is cleared first if it is
        /// that effect. This runs before orig, so the buff is still known here as the one being
        /// removed.
        /// </summary>
        private void OnDevastatorCleanse(On.RoR2.CharacterBody.orig_OnBuffFinalStackLost orig, CharacterBody self, BuffDef buffDef) {
            if (buffDef == Main.StormboundDevastatorDebuff) {
                if (self.screenDamageSkillsDisabled != null) {
                    if (self.healthComponent.screenDamageCalculator == self.screenDamageSkillsDisabled) {
                        self.healthComponent.screenDamageCalculator = null;
                    }
                    self.screenDamageSkillsDisabled.End();
                }
            }
            orig(self, buffDef);
        }

        /// <summary>
        /// Runs on the server for every damage report. Each tick of the devastator DoT adds a 420
        /// second lunar ruin stack to the victim, plays a zap sound and spawns the crystal effect
        /// at its feet, sent to clients.
        /// </summary>
        private void GlobalEventManager_onServerDamageDealt(DamageReport report) {
            HealthComponent victim = report.victim;
            if (report.dotType == Main.devastatorDotIndex && victim != null) {
                victim.body.AddTimedBuff(DLC2Content.Buffs.lunarruin, 420f);
                RoR2.Util.PlaySound("Play_item_use_BFG_zaps", victim.gameObject);
                EffectData data = new EffectData {
                    origin = report.victimBody.footPosition,
                    scale = 0.25f,
                    rootObject = report.victim.gameObject
                };
                EffectManager.SpawnEffect(devastatorEffect, data, transmit: true);
            }
        }

        /// <summary>
        /// Makes four edits to HealthComponent.TakeDamageProcess, in order, with one cursor that
        /// only moves forward. If an earlier pattern fails to match, the cursor stays put and later
        /// edits still search from there. Each failure is only logged.
        /// </summary>
        public void IL_TakeDamageProcess(ILContext il) {
            ILCursor c = new ILCursor(il);
            MoveType after = MoveType.After;
            ILLabel jumpLocation = il.DefineLabel();

            // After the SureProc HasBuff check and its brfalse, control is on the path where the
            // buff is present. The emitted check sends it to the same label as the buff-absent
            // case when the attacker has the False Son boss buff, so that SureProc branch is
            // skipped for the boss's hits.
            if (c.TryGotoNext(after,
             x => x.MatchLdloc(out _),
             x => x.MatchLdfld(out _),
             x => x.MatchLdsfld(typeof(RoR2.DLC3Content.Buffs), nameof(RoR2.DLC3Content.Buffs.SureProc)),
             x => x.MatchCallvirt<CharacterBody>(nameof(CharacterBody.HasBuff)),
             x => x.MatchBrfalse(out jumpLocation)
                )) {

                // Argument 0 is the HealthComponent instance, so argument 1 is the DamageInfo.
                c.Emit(OpCodes.Ldarg, 1);
                c.EmitDelegate<Func<DamageInfo, bool>>((damageInfo) => {
                    CharacterBody attacker = damageInfo.attacker.GetComponent<CharacterBody>();
                    if (attacker != null) {
                        return attacker.HasBuff(Main.FalseSonBossBuff);
                    } else {
                        return false;
                    }
                });
                c.Emit(OpCodes.Brtrue, jumpLocation);
            } else {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }


            // Finds where the original stores a value computed from the lunar ruin buff count,
            // then overwrites that local with the value computed here.
            int ruinBonusLocal = -1;
            if (c.TryGotoNext(after,
                x => x.MatchLdsfld(typeof(RoR2.DLC2Content.Buffs), nameof(RoR2.DLC2Content.Buffs.lunarruin)),
                x => x.MatchCallvirt<CharacterBody>(nameof(CharacterBody.GetBuffCount))
                   )) {
                if (c.TryGotoNext(after,
                    x => x.MatchStloc(out ruinBonusLocal)
                       )) {
                    c.Emit(OpCodes.Ldarg_0);
                    c.EmitDelegate<Func<HealthComponent, float>>((self) => {
                        float lunarRuinPercent = 0;
                        // Raw bonus is 0.10 per stack. With lunarRuinEnable, each band as wide as
                        // half the cap adds half as much as the band before it, so the total nears
                        // the cap but never reaches it. For example, cap 0.8 and 7 stacks:
                        // threshold 0.4, raw 0.7; the first pass adds 0.4, the second adds the
                        // leftover 0.3 / 2 = 0.15, for 0.55 in all.
                        float bonusLunarRuinPercent = 0.10f * self.body.GetBuffCount(RoR2.DLC2Content.Buffs.lunarruin);
                        if (Configs.lunarRuinEnable) {
                            float threshold = Configs.lunarRuinCap / 2;
                            int scaling = 1;
                            while (bonusLunarRuinPercent > 0) {
                                float unfilled = Mathf.Max(0, threshold - bonusLunarRuinPercent);
                                bonusLunarRuinPercent -= threshold;
                                lunarRuinPercent += (threshold - unfilled) / scaling;
                                scaling *= 2;
                            }
                        }
                        return Configs.lunarRuinEnable ? lunarRuinPercent : bonusLunarRuinPercent;
                    });
                    c.Emit(OpCodes.Stloc, ruinBonusLocal);
                } else {
                    Log.Error(il.Method.Name + " Hook 2.2 failed!");
                }
            } else {
                Log.Error(il.Method.Name + " Hook 2.1 failed!");
            }

            // Lands just after the 400 constant pushed next to adaptiveArmorValue, and multiplies
            // it by 1 + (adaptive armor count − 1) × 0.25. One item keeps 400; three items give
            // 1.5 × 400 = 600.
            if (c.TryGotoNext(after,
                x => x.MatchLdfld<HealthComponent>("adaptiveArmorValue"),
                x => x.MatchLdloc(out _),
                x => x.MatchAdd(),
                x => x.MatchLdcR4(400)
                   )) {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<HealthComponent, float>>((self) => {
                    float adaptiveArmorMult = 1 + ((self.itemCounts.adaptiveArmor - 1) * 0.25f);
                    return adaptiveArmorMult;
                });
                c.Emit(OpCodes.Mul);
            } else {
                Log.Error(il.Method.Name + " Hook 3 failed!");
            }

            // The first local copy after the armor edit is the damage value; it is read, passed
            // through the cap and stored back into the same local.
            int damageLocal = -1;
            if (c.TryGotoNext(after,
                x => x.MatchLdloc(out _),
                x => x.MatchStloc(out damageLocal)
                   )) {
                c.Emit(OpCodes.Ldarg_0);
                c.Emit(OpCodes.Ldloc, damageLocal);
                c.EmitDelegate<Func<HealthComponent, float, float>>((self, damage) => {
                        // In hard mode with a positive thunderHPBoost, the threshold is divided by
                        // 1 + 0.1 × boost. Damage from the threshold upward to a boss-buffed body
                        // is halved beyond it. For example, with 10000 full health and no boost,
                        // the threshold is 1500, so a 3500 hit becomes 1500 + 2000 × 0.5 = 2500.
                        float thunderMult = Main.hardMode && Configs.thunderHPBoost > 0 ? (1+((0.1f* Configs.thunderHPBoost))) : 1;
                        float damageCapThreshold = self.fullCombinedHealth * 0.15f / thunderMult;
                    if (self.body.HasBuff(Main.FalseSonBossBuff) && Configs.damageCapEnable && damage >= damageCapThreshold) {
                            float diff = damage - damageCapThreshold;
                            diff *= 0.5f;
                            damage = damageCapThreshold + diff;
                        }                      
                    return damage;
                });
                c.Emit(OpCodes.Stloc, damageLocal);
            } else {
                Log.Error(il.Method.Name + " Hook 4 failed!");
            }

        }

        /// <summary>
        /// In hard mode on the server, every body with the boss buff gets a barrier orb from the
        /// geode. After the original runs, a secret-mission geode with meridianGeodeSpawns on also
        /// starts a shrine-style monster encounter at its position.
        /// </summary>
        private void OnGeodeInteract(On.RoR2.GeodeController.orig_OnInteractionBegin orig, GeodeController self, Interactor activator) {
            if (Main.hardMode && NetworkServer.active) {
                foreach (CharacterBody body in CharacterBody.instancesList) {
                    if (body.HasBuff(Main.FalseSonBossBuff)) {
                        var barrierOrb = new StormboundGeodeBarrierOrb();

                        barrierOrb.origin = self.gameObject.transform.position;
                        barrierOrb.target = body.mainHurtBox;

                        OrbManager.instance.AddOrb(barrierOrb);
                    }
                }
            }
            orig(self, activator);
            var prefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/Encounters/MonstersOnShrineUseEncounter");
            if (prefab && self.geodeSecretMissionController != null && self.isSecretMissionGeode && Configs.meridianGeodeSpawns) {
                var spawnedObject = UnityEngine.Object.Instantiate(prefab, self.gameObject.transform.position, Quaternion.identity);
                NetworkServer.Spawn(spawnedObject);
                var combatDirector = spawnedObject.GetComponent<CombatDirector>();
                if (combatDirector && Stage.instance) {
                    // Credit is (base + scaling × (interactions − 1)) × the stage entry difficulty
                    // coefficient. For example, base 100, scaling 50, tracker 3 and coefficient 2
                    // give (100 + 100) × 2 = 400. If no monster card fits that credit, the spawned
                    // encounter object is destroyed again.
                    var monsterCredit = (Configs.meridianGeodeCredits + (Configs.meridianGeodeScaling * (self.geodeSecretMissionController.geodeInteractionsTracker-1))) * Stage.instance.entryDifficultyCoefficient;
                    DirectorCard directorCard = combatDirector.SelectMonsterCardForCombatShrine(monsterCredit);
                    if (directorCard != null) {
                        combatDirector.CombatShrineActivation(activator, monsterCredit, directorCard);
                    } else {
                        NetworkServer.Destroy(spawnedObject);
                    }
                }
            }
        }
        /// <summary>
        /// A player passes the storm's check only if the original accepts them and their body also
        /// has a CharacterMotor.
        /// </summary>
        private bool OnValidatePlayerMaster(On.EntityStates.LightningStorm.LightningStormState.orig_ValidatePlayerCharacterMasterController orig, LightningStormState self, PlayerCharacterMasterController survivorController) {
            var original = orig(self, survivorController);
            if (original == true) {
                var body = survivorController.master.GetBody();
                if (body.characterMotor == null) {
                    original = false;
                }
            }
            return original;
        }
        /// <summary>
        /// Runs the original phase 2 handling and then turns off its phase 2 combat director
        /// object, so it spawns nothing.
        /// </summary>
        private void OnPhase2State(On.RoR2.MeridianEventTriggerInteraction.orig_HandleFSBFPhase2State orig, MeridianEventTriggerInteraction self) {
            orig(self);
            self.phase2CombatDirector.SetActive(false);
        }

        /// <summary>
        /// Finds the boss skills by skillName plus base cooldown. CorruptedPaths is shared by two
        /// skills and split by cooldown: 4 is the dash and 20 is lunar rain. Since the fields are
        /// filled only while null, a skill whose baseRechargeInterval is overwritten below still
        /// stays referenced in later runs. Each skill is captured only while its feature config is
        /// on.
        /// </summary>
        private void OnRunStart(Run run) {
            for (int i = 0; i < RoR2.Skills.SkillCatalog._allSkillDefs.Length; i++) {
                var skill = RoR2.Skills.SkillCatalog._allSkillDefs[i];
                switch (skill.skillName) {
                    case "FissureSlamWindup":
                        if (skill.baseRechargeInterval == 8 && slamSkill == null && Configs.slamEnable) {
                            slamSkill = skill;
                            Log.Message("Fissure Slam Found!");
                        }
                        break;
                    case "CorruptedPaths":
                        if (skill.baseRechargeInterval == 4 && dashSkill == null && Configs.dashEnable) {
                            dashSkill = skill;
                            Log.Message("Corrupted Paths Found!");
                        }
                        if (skill.baseRechargeInterval == 20 && rainSkill == null && Configs.rainEnable) {
                            rainSkill = skill;
                            Log.Message(rainSkill.beginSkillCooldownOnSkillEnd);
                            Log.Message("Lunar Rain Found!");
                        }
                        break;
                    case "TaintedOffering":
                        if (skill.baseRechargeInterval == 6 && offeringSkill == null && Configs.offeringEnable) {
                            offeringSkill = skill;
                            Log.Message("Tainted Offering Found!");
                        }
                        break;
                    case "Laser":
                        if (skill.baseRechargeInterval == 35 && laserSkill == null && (Configs.laserEnable || Configs.leapEnable)) {
                            laserSkill = skill;
                            Log.Message("Lunar Gaze Found!");
                        }
                        break;
                    case "LunarGazePlus":
                        if (skill.baseRechargeInterval == 35 && laserPlusSkill == null && (Configs.laserEnable || Configs.leapEnable)) {
                            laserPlusSkill = skill;
                            Log.Message("Lunar Gaze Plus Found!");
                        }
                        break;
                    case "PrimeDevastator":
                        if (skill.baseRechargeInterval == 45 && devastatorSkill == null && (Configs.devastatorOrbEnable || Configs.devastatorDebuffEnable)) {
                            devastatorSkill = skill;
                            Log.Message("Prime Devastator Found!");
                        }
                        break;
                }
            }
            
            // From Eclipse 7 on, each skill with its eclipse option on uses its configured
            // cooldown times eclipseCooldownMult × 2. For example, slamCooldown 8 with
            // eclipseCooldownMult 0.5 gives 8 × 1 = 8.
            if (run.selectedDifficulty >= DifficultyIndex.Eclipse7) {
                var mult = Configs.eclipseCooldownMult * 2;
                if (slamSkill != null && Configs.slamEclipse) {
                    slamSkill.baseRechargeInterval = Configs.slamCooldown * mult;
                    slamSkill.baseMaxStock = Configs.slamStocks;
                }
                if (dashSkill != null && Configs.dashEclipse) dashSkill.baseRechargeInterval = Configs.dashCooldown * mult;
                if (offeringSkill != null && Configs.offeringEclipse) offeringSkill.baseRechargeInterval = Configs.offeringCooldown * mult;
                if (rainSkill != null && Configs.rainEclipse) rainSkill.baseRechargeInterval = Configs.rainCooldown * mult;
                if (laserSkill != null && Configs.laserEclipse) laserSkill.baseRechargeInterval = Configs.laserCooldown * mult;
                if (laserPlusSkill != null && Configs.laserEclipse) laserPlusSkill.baseRechargeInterval = Configs.laserCooldown * mult;
                if (devastatorSkill != null && Configs.devastatorEclipse) devastatorSkill.baseRechargeInterval = Configs.devastatorCooldown * mult;
            } else {
                if (slamSkill != null) { slamSkill.baseRechargeInterval = Configs.slamCooldown; slamSkill.baseMaxStock = Configs.slamStocks; slamSkill.rechargeStock = Configs.slamStocks; }
                if (dashSkill != null) dashSkill.baseRechargeInterval = Configs.dashCooldown;
                if (offeringSkill != null) offeringSkill.baseRechargeInterval = Configs.offeringCooldown;
                if (rainSkill != null) rainSkill.baseRechargeInterval = Configs.rainCooldown;
                if (laserSkill != null) laserSkill.baseRechargeInterval = Configs.laserCooldown;
                if (laserPlusSkill != null) laserPlusSkill.baseRechargeInterval = Configs.laserCooldown;
                if (devastatorSkill != null) devastatorSkill.baseRechargeInterval = Configs.devastatorCooldown;
            }

            // hardMode is only ever switched on here, either by forceHardMode or by Eclipse 8 with
            // forceEclipse; OnRunEnd switches it off again.
            if (Configs.forceHardMode) Main.hardMode = true;
            if (run.selectedDifficulty == DifficultyIndex.Eclipse8 && Configs.forceEclipse) Main.hardMode = true;

            Main.UpdateSkillDrivers();

            // Clears the unlock code input and the receiver state so each run starts fresh.
            HardModeUnlock.codeInput = new int[4];
            HardModeUnlock.ThunderReceiverController.activated = false;

        }

        private void OnRunEnd(Run run) {
            Main.hardMode = false;

            if (Configs.artifactEnable) {
                ArtifactOfThunder.UpdateLang();
            }
        }
        /// <summary>
        /// Adds a second warning for each lightning strike at max(half the impact delay, impact
        /// delay − 0.75). A 1 second delay gives max(0.5, 0.25) = 0.5; a 3 second delay gives
        /// max(1.5, 2.25) = 2.25.
        /// </summary>
        public void OnHandleWarning(On.RoR2.LightningStrikeInstance.orig_HandleWarning orig, LightningStrikeInstance self) {
            orig(self);
            var secondWarningDelay = Mathf.Max(self.workingImpactDelay / 2, self.workingImpactDelay - 0.75f);
            self.StartCoroutine(HandleSecondaryWarning(self, secondWarningDelay));
        }
        /// <summary>
        /// Runs as a coroutine on the strike instance, so it stops if that object is destroyed
        /// first. genericFloat carries the time left until impact.
        /// </summary>
        public IEnumerator HandleSecondaryWarning(LightningStrikeInstance self, float delay) {
            yield return new WaitForSeconds(delay);
            EffectData effectData = new EffectData {
                origin = self.impactPosition,
                scale = self.blastRadius,
                genericFloat = self.workingImpactDelay - delay
            };
            EffectManager.SpawnEffect(lightningWarningEffect, effectData, transmit: true);
        }


        /// <summary>
        /// Replaces the base phase FixedUpdate; orig is never called. The encounter begins once the
        /// shared ready flag is set and the entry delay has passed. Once the squad is empty and 2
        /// more seconds have passed, the static endStateDelayTimer counts down and the next state
        /// is set only once, guarded by spawnedNextState.
        /// </summary>
        public void OnFSBFPhaseUpdate(On.EntityStates.MeridianEvent.FSBFPhaseBaseState.orig_FixedUpdate orig, FSBFPhaseBaseState self) {
            self.fixedAge += self.GetDeltaTime();
            if (self.phaseBossGroup != null) {
                self.phaseBossGroup.shouldDisplayHealthBarOnHud = self.healthBarShowTime.hasPassed;
            }
            if (!self.hasSpawned && FSBFPhaseBaseState.readyToSpawnNextBossBody && self.fixedAge > self.durationBeforeEnablingCombatEncounter) {
                self.BeginEncounter();
            } else if (self.hasSpawned && FSBFPhaseBaseState.readyToSpawnNextBossBody && !self.spawnedNextState && self.fixedAge > 2 + self.durationBeforeEnablingCombatEncounter && self.phaseScriptedCombatEncounter
                && self.phaseScriptedCombatEncounter.combatSquad.memberCount == 0) {
                FSBFPhaseBaseState.endStateDelayTimer -= Time.deltaTime;
                if (FSBFPhaseBaseState.endStateDelayTimer < 0) {
                    self.spawnedNextState = true;
                    self.outer.SetNextState(self.nextState);
                }
            }
            if (self.fixedAge > self.durationBeforeEnablingCombatEncounter) {
                // Minions are debuffed on every tick after the entry delay, not only once.
                self.ApplyDebuffToMinions();
            }
        }
        /// <summary>
        /// After a phase's boss group falls, every lunar rain shard still alive within 500 units of
        /// the arena center is forced into its death state.
        /// </summary>
        public void OnFSBFBossGroupDefeated(On.EntityStates.MeridianEvent.FSBFPhaseBaseState.orig_OnBossGroupDefeated orig, FSBFPhaseBaseState self, BossGroup bossGroup) {
            orig(self, bossGroup);
            if (MeridianEventTriggerInteraction.instance != null) {
                SphereSearch search = new SphereSearch();
                search.mask = LayerIndex.entityPrecise.mask;
                search.origin = MeridianEventTriggerInteraction.instance.arenaCenter.position;
                search.radius = 500f;
                HurtBox[] hurtBoxes = search.RefreshCandidates().GetHurtBoxes();
                foreach (HurtBox hurtBox in hurtBoxes) {
                    if (hurtBox.healthComponent && hurtBox.healthComponent.body && hurtBox.healthComponent.body.baseNameToken.Contains("LUNARRAINSHARD") && hurtBox.healthComponent.health > 0) {
                        var statemachine = hurtBox.healthComponent.body.gameObject.GetComponent<EntityStateMachine>();
                        if (statemachine != null) {
                            statemachine.SetNextState(new EntityStates.Destructible.LunarRainDeathState());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// currentPhase is set to 0 before the original runs, and OnPhase1Update moves it to 1.
        /// Players are cleansed of debuffs and DoTs on the server. scalingLevel comes from stages
        /// cleared: under 5 is 0, 5 to 7 is 1, 8 or 9 is 2, and 10 or more is 3.
        /// </summary>
        public void OnPhase1Enter(On.EntityStates.MeridianEvent.Phase1.orig_OnEnter orig, Phase1 self) {
            Main.currentPhase = 0;
            orig(self);
            if (NetworkServer.active) {
                foreach (PlayerCharacterMasterController player in PlayerCharacterMasterController.instances) {
                    if (player != null) {
                        CharacterBody body = player.master.GetBody();
                        if (body != null) {
                            RoR2.Util.CleanseBody(body, removeDebuffs: true, removeBuffs: false, removeCooldownBuffs: false, removeDots: true, removeStun: false, removeNearbyProjectiles: false);
                        }
                    }
                }
            }
            if (Run.instance && Run.instance.stageClearCount >= 5) {
                if (Run.instance.stageClearCount >= 10) {
                    Main.scalingLevel = 3;
                } else if (Run.instance.stageClearCount >= 8) {
                    Main.scalingLevel = 2;
                } else {
                    Main.scalingLevel = 1;
                }
            } else {
                Main.scalingLevel = 0;
            }
            // With delay scaling on, the base delay is divided by 1 + scalingLevel × (scalingMult
            // − 1). For example, base 1.5, scalingMult 1.25 and level 2 give 1.5 / 1.5 = 1.0.
            Main.strikeSpeed = Configs.baseLightningDelay;
            if (Configs.lightningDelayScaling) {
                Main.strikeSpeed /= 1 + (Main.scalingLevel) * (Configs.scalingMult - 1);
            }
        }
        public void OnPhase1Update(On.EntityStates.MeridianEvent.Phase1.orig_FixedUpdate orig, Phase1 self) {
            orig(self);
            // Triggers once, 4 seconds after the entry VFX delay plus the encounter delay. After
            // that currentPhase is 1 and the condition stays false.
            if (Main.currentPhase != 1 && self.fixedAge > (self.meridianEventTriggerInteraction.additionalEntryVFXDelay + self.durationBeforeEnablingCombatEncounter + 4)) {
                Main.currentPhase = 1;
                if (Main.hardMode && Configs.thunderPassiveLightning1) {
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.frequencyOfLightningStrikes = phase1StrikeInterval;
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.delayBeforeExpiringAPreviousStrikePoint = phase1StrikeInterval;
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.lightningWarningDuration = phase1AmbientStrikeSpeed;
                    LightningStormController.SetStormStrikePattern(self.meridianEventTriggerInteraction.startingLightningStrikePattern);
                    LightningStormController.SetStormActive(value: true);
                }
            }
        }
        /// <summary>
        /// Both delays are set before orig so the original OnEnter uses them: the encounter starts
        /// at once and the rings after 0.5 seconds. Outside hard mode with its phase option on, the
        /// storm is switched off.
        /// </summary>
        public void OnPhase2Enter(On.EntityStates.MeridianEvent.Phase2.orig_OnEnter orig, Phase2 self) {
                self.durationBeforeEnablingCombatEncounter = 0;
                self.durationBeforeRingsSpawn = 0.5f;
                orig(self);
                Main.currentPhase = 2;
                if (Main.hardMode && Configs.thunderPassiveLightning2) {
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.frequencyOfLightningStrikes = phase2StrikeInterval;
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.delayBeforeExpiringAPreviousStrikePoint = phase2StrikeInterval;
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.lightningWarningDuration = phase2AmbientStrikeSpeed;
                    LightningStormController.SetStormStrikePattern(self.meridianEventTriggerInteraction.startingLightningStrikePattern);
                    LightningStormController.SetStormActive(value: true);
                } else {
                    LightningStormController.SetStormActive(value: false);
                }
            
        }
        /// <summary>
        /// Same pattern as phase 2 with phase 3 values; currentPhase 3 also makes gaze laser hits
        /// add a second lunar ruin stack in OnTakeDamage.
        /// </summary>
        public void OnPhase3Enter(On.EntityStates.MeridianEvent.Phase3.orig_OnEnter orig, Phase3 self) {
                self.durationBeforeEnablingCombatEncounter = 0;
                self.durationBeforeRingsSpawn = 0.5f;
                orig(self);
                Main.currentPhase = 3;
                if (Main.hardMode && Configs.thunderPassiveLightning3) {
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.frequencyOfLightningStrikes = phase3StrikeInterval;
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.delayBeforeExpiringAPreviousStrikePoint = phase3StrikeInterval;
                    self.meridianEventTriggerInteraction.startingLightningStrikePattern.lightningWarningDuration = phase3AmbientStrikeSpeed;
                    LightningStormController.SetStormStrikePattern(self.meridianEventTriggerInteraction.startingLightningStrikePattern);
                    LightningStormController.SetStormActive(value: true);
                } else {
                    LightningStormController.SetStormActive(value: false);
                }
            
        }
        /// <summary>
        /// After the final phase, players are cleansed again on the server. Hard-mode wins are
        /// added to the first local user's stats, where there is one.
        /// </summary>
        public void OnPhase3Finish(On.EntityStates.MeridianEvent.Phase3.orig_OnBossGroupDefeated orig, Phase3 self, BossGroup bossGroup) {
            orig(self, bossGroup);
            if (NetworkServer.active) {
                foreach (PlayerCharacterMasterController player in PlayerCharacterMasterController.instances) {
                    if (player == null) continue;
                    CharacterBody body = player.master.GetBody();
                    if (body == null) continue;
                    RoR2.Util.CleanseBody(body, removeDebuffs: true, removeBuffs: false, removeCooldownBuffs: false, removeDots: true, removeStun: false, removeNearbyProjectiles: false);
                }
                if (Main.hardMode) {
                    LocalUserManager.GetFirstLocalUser()?.userProfile.statSheet.PushStatValue(ArtifactOfThunder.hardModeWins, 1uL);
                    ArtifactOfThunder.UpdateLang();
                }
                // With the eye feature off, a code hint is spawned after the final phase instead.
                if (!Configs.eyeEnable) {
                    HardModeUnlock.SpawnCodeHint();
                }
            }
        }
        /// <summary>
        /// Before the normal population, guarantees one Halcyonite shrine on each stage named in
        /// the comma-separated halcyonStages config. The list is trimmed only at its ends, so a
        /// name after ", " keeps its leading space and never matches. The card selection comes
        /// through the hook below, which zeroes the weight on these stages but keeps the card, so
        /// it can still be found here.
        /// </summary>
        private void OnPopulateScene(On.RoR2.SceneDirector.orig_PopulateScene orig, SceneDirector self) {
            WeightedSelection<DirectorCard> interactableCardSelection = self.GenerateInteractableCardSelection();
            string sceneName = "";
            if (SceneInfo.instance != null && SceneInfo.instance.sceneDef != null) {
                Log.Info(SceneInfo.instance.sceneDef.baseSceneName);
                sceneName = SceneInfo.instance.sceneDef.baseSceneName;
            }
            string[] stageNames = Configs.halcyonStages.Trim().TrimEnd(',').Split(new string[] { "," }, StringSplitOptions.None);
            for (int i = 0; i < interactableCardSelection.Count; i++) {
                if (interactableCardSelection == null) {
                    continue;
                }
                string cardName = interactableCardSelection.choices[i].value.spawnCard.name;
                if (cardName.Contains("ShrineHalcyonite")) {
                    for (int j = 0; j < stageNames.Length; j++) {
                        if (sceneName == stageNames[j]) {
                            DirectorCard directorCard = interactableCardSelection.choices[i].value;
                            if (directorCard.IsAvailable()) {
                                // The card cost is taken from interactable credit once, before up
                                // to 10 random placement attempts. The loop stops after the first
                                // shrine that spawns, and its money cost is rescaled by
                                // difficulty.
                                self.interactableCredit -= directorCard.cost;
                                if (!Run.instance) {
                                    continue;
                                }
                                for (int k = 0; k < 10; k++) {
                                    DirectorPlacementRule directorPlacementRule = new DirectorPlacementRule();
                                    directorPlacementRule.placementMode = DirectorPlacementRule.PlacementMode.Random;

                                    GameObject shrine = DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(directorCard.GetSpawnCard(), directorPlacementRule, self.rng));
                                    if (!shrine) {
                                        continue;
                                    }
                                    Log.Message("Successfully guaranteed Halcyon Shrine on " + stageNames[j]);
                                    PurchaseInteraction purchaseInteraction = shrine.GetComponent<PurchaseInteraction>();
                                    if (purchaseInteraction && purchaseInteraction.costType == CostTypeIndex.Money) {
                                        purchaseInteraction.Networkcost = Run.instance.GetDifficultyScaledCost(purchaseInteraction.cost);
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            orig(self);
        }
        private void OnCombatDirectorAwake(On.RoR2.CombatDirector.orig_Awake orig, CombatDirector self) {
            Log.Message("Successfully Reduced Credits On Prime Meridian");
            self.creditMultiplier = 0.25f;
            orig(self);
        }

        /// <summary>
        /// orig is not called, so only monsterCredit is set by this Start, on the server. It is
        /// levelstartMonsterCredit × difficulty coefficient × meridianSpawnMult, truncated: 100 ×
        /// 2.5 × 0.5 gives 125.
        /// </summary>
        private void OnMeridianTriggerStart(On.RoR2.MeridianEventLightningTrigger.orig_Start orig, MeridianEventLightningTrigger self) {
            if (NetworkServer.active) {
                self.monsterCredit = (int)(self.levelstartMonsterCredit * Run.instance.difficultyCoefficient * Configs.meridianSpawnMult);
            }
        }
        /// <summary>
        /// On meridian, scales both the combat director's credit multiplier and the scene
        /// director's monster credit by meridianSpawnMult, rounding the credit up: 37 × 0.5 = 18.5
        /// becomes 19.
        /// </summary>
        private void OnPrePopulateMeridian(SceneDirector director) {
            if (SceneInfo.instance && SceneInfo.instance.sceneDef != null && SceneInfo.instance.sceneDef.baseSceneName == "meridian") {
                CombatDirector combatDirector = director.GetComponent<CombatDirector>();
                if (combatDirector) {
                    combatDirector.creditMultiplier *= Configs.meridianSpawnMult;
                }
                director.monsterCredit = (int)Math.Ceiling(director.monsterCredit * Configs.meridianSpawnMult);
            }
        }
        /// <summary>
        /// On meridian, gold gained is multiplied by meridianMoneyMult and floored before the
        /// original runs: 25 × 0.6 gives 15.
        /// </summary>
        private void OnGiveMoney(Action<CharacterMaster, uint, bool> orig, CharacterMaster self, uint amount, bool bypassStatManager) {
            if (Stage.instance && Stage.instance.sceneDef.cachedName == "meridian") {
                amount = (uint)(Math.Floor(amount * Configs.meridianMoneyMult));
            }
            orig(self, amount, bypassStatManager);
        }

        /// <summary>
        /// Multiplies every Halcyonite shrine card's weight by halcyonChanceMult. On stages in the
        /// halcyonStages list the weight is set to 0 instead, so normal population never picks the
        /// card and only the copy guaranteed in OnPopulateScene appears.
        /// </summary>
        private WeightedSelection<DirectorCard> OnGenerateInteractableCardSelection(On.RoR2.SceneDirector.orig_GenerateInteractableCardSelection orig, SceneDirector self) {
            WeightedSelection<DirectorCard> interactableCardSelection = orig(self);
            string sceneName = "";
            if (SceneInfo.instance != null && SceneInfo.instance.sceneDef != null) {
                Log.Info(SceneInfo.instance.sceneDef.baseSceneName);
                sceneName = SceneInfo.instance.sceneDef.baseSceneName;
            }
            string[] stageNames = Configs.halcyonStages.Trim().TrimEnd(',').Split(new string[] { "," }, StringSplitOptions.None);
            for (int i = 0; i < interactableCardSelection.Count; i++) {
                if (interactableCardSelection == null) {
                    continue;
                }
                string cardName = interactableCardSelection.choices[i].value.spawnCard.name;
                if (cardName.Contains("ShrineHalcyonite")) {
                    interactableCardSelection.choices[i].weight *= Configs.halcyonChanceMult;
                    for (int j = 0; j < stageNames.Length; j++) {
                        if (sceneName == stageNames[j]) {
                            interactableCardSelection.choices[i].weight = 0f;
                        }
                    }
                }
            }
            return interactableCardSelection;
        }
        /// <summary>
        /// Registered only with halcyonStage5. On the server, from the fifth stage of a loop on (4
        /// or more stages cleared in it), each of the shrine's portal spawners spawns the colossus
        /// portal with the storm messages and indicator.
        /// </summary>
        public void OnHalcyoniteShrineAwake(On.RoR2.HalcyoniteShrineInteractable.orig_Awake orig, HalcyoniteShrineInteractable self) {
            orig(self);
            if (NetworkServer.active) {
                int stageClearCount = 0;
                if (Run.instance != null) {
                    stageClearCount = Run.instance.stageClearCountInCurrentLoop;
                }
                if (self.portalSpawners != null) {
                    foreach (PortalSpawner portalSpawner in self.portalSpawners) {
                        if (stageClearCount >= 4) {
                            portalSpawner.portalSpawnCard = colossusPortalCard;
                            portalSpawner.spawnPreviewMessageToken = "PORTAL_STORM_WILL_OPEN";
                            portalSpawner.spawnMessageToken = "PORTAL_STORM_OPEN";
                            portalSpawner.previewChildName = "StormPortalIndicator";
                        }
                    }
                }
            }
        }

        public void OnRebirthPortalEnter(On.EntityStates.ShrineRebirth.RebirthOrPortalChoice.orig_OnEnter orig, RebirthOrPortalChoice self) {
            orig(self);
            // Set after the original so it replaces whatever timer the original OnEnter set.
            self.timer = 2f;
        }

        /// <summary>
        /// The original rebirth portal spawns only when 2 to 4 stages have been cleared in the
        /// loop. Otherwise a void portal is announced and spawned directly at the shrine's portal
        /// position, and then given that point's rotation.
        /// </summary>
        public void OnSpawnACPortal(On.EntityStates.ShrineRebirth.ShrineRebirthEntityStates.orig_SpawnACPortal orig, ShrineRebirthEntityStates self) {
            if (Run.instance.stageClearCountInCurrentLoop <= 4 && Run.instance.stageClearCountInCurrentLoop >= 2) {
                orig(self);
            }else{
                Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = "PORTAL_VOID_OPEN" });
                GameObject voidPortal = DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(voidPortalCard, new DirectorPlacementRule
                {
                    placementMode = DirectorPlacementRule.PlacementMode.Direct,
                    position = self._shrineController.acPortalPosition.position,
                    spawnOnTarget = self._shrineController.acPortalPosition
                }, Run.instance.stageRng));
                voidPortal.transform.rotation = self._shrineController.acPortalPosition.rotation;
            }
        }

        public void IL_GiveColossusItem(ILContext il) {
            ILCursor c = new ILCursor(il);
            MoveType after = MoveType.After;
            // Matches the local made from a new object built with a call on treasureRng, and
            // inserts just after it is stored, so rewardOptionCount is set before the rest of the
            // method runs. Hard mode gives 5 with thunderBonusItems and 3 without; otherwise 4
            // with bonusItemEnable and 3 without.
            if (c.TryGotoNext(after,
                    x => x.MatchLdfld<Run>(nameof(Run.treasureRng)),
                    x => x.MatchCallvirt(out _),
                    x => x.MatchNewobj(out _),
                    x => x.MatchStloc(out _)
                    )) {
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Action<SkyJumpDeathState>>((self) => {
                    int defaultItemNumber = Configs.bonusItemEnable ? 4 : 3;
                    int thunderItemNumber = Configs.thunderBonusItems ? 5 : 3;
                    self.rewardOptionCount = Main.hardMode ? thunderItemNumber : defaultItemNumber;
                });
            } else {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }

        /// <summary>
        /// In ProcessHitEnemy, replaces the lunar ruin DoT infliction with a plain 5 second timed
        /// buff. The delegate takes the body the original was about to read gameObject from. The
        /// branch then jumps past the InflictDot call, so the code between, the DoT included, is
        /// skipped.
        /// </summary>
        private void LunarRuinDotFix(ILContext il) {
            ILCursor c = new ILCursor(il);
            if (c.TryGotoNext(y => y.MatchLdsfld(typeof(RoR2.DLC2Content.Buffs).GetField("lunarruin")))) {
                if (c.TryGotoNext(y => y.MatchCallOrCallvirt<Component>("get_gameObject"))) {
                    c.EmitDelegate<Action<CharacterBody>>(body => {
                        body.AddTimedBuff(RoR2.DLC2Content.Buffs.lunarruin, 5f);
                        body.SetTimedBuffDurationIfPresent(RoR2.DLC2Content.Buffs.lunarruin, 5f, true);
                    });

                    var jumpLabel = c.DefineLabel();
                    c.Emit(OpCodes.Br, jumpLabel);

                    c.Emit(OpCodes.Ldloc_1);
                    if (c.TryGotoNext(MoveType.After, x => x.MatchCallOrCallvirt<DotController>(nameof(DotController.InflictDot)))) {
                        c.MarkLabel(jumpLabel);
                    } else {
                        Log.Error(il.Method.Name + " Hook 3 failed!");
                    }
                } else {
                    Log.Error(il.Method.Name + " Hook 2 failed!");
                }
            } else {
                Log.Error(il.Method.Name + " Hook 1 failed!");
            }
        }

        /// <summary>
        /// With freezeImmunityEnable, a body with the boss buff ignores freeze on the server: the
        /// original SetFrozen is never called for it.
        /// </summary>
        private void OnSetFrozen(On.RoR2.SetStateOnHurt.orig_SetFrozen orig, SetStateOnHurt self, float duration) {
            if (NetworkServer.active && self.gameObject && Configs.freezeImmunityEnable) {
                var body = self.gameObject.GetComponent<CharacterBody>();
                if (body != null && body.HasBuff(Main.FalseSonBossBuff)) {
                    return;
                }
            }
            orig(self, duration);
        }
    }
}
