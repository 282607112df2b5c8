/*
 * Holds the mod's tunables for the False Son and Aurelionite fights, items and stages as public
 * static fields, backed by BepInEx config entries that also appear as Risk of Options menu
 * controls. SetupConfig fills the fields with hard-coded defaults, binds each entry with those
 * values as its stored default, and then recomputes the fields. UpdateConfigValues picks every
 * field's value: with the master 'Enable Configuration' switch off it writes the hard-coded value,
 * and with it on it copies the bound entry. Each bound entry re-runs it on change, and
 * CheckDisabled greys out the menu controls while the switch is off.
 */
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.Options;
using RiskOfOptions.OptionConfigs;

namespace StormboundFalseSon
{
    /// <summary>
    /// Two layers share this class. The plain fields declared first hold the values in effect, and
    /// the ConfigEntry properties at the bottom hold the bound settings. Read the plain fields for
    /// behaviour, because a CFG entry's Value keeps reporting the stored setting even while the
    /// master switch makes the plain field fall back to its hard-coded default.
    /// </summary>
    public static class Configs
    {
        /// <summary>
        /// Effective run-scaling multiplier: 1.2 while the master switch is off, otherwise the
        /// entry, whose menu slider spans 1 to 2. Its bind description ties it to lightning damage
        /// and strike speed past stage 5, at scaling levels 1, 2 and 3.
        /// </summary>
        public static float scalingMult;
        /// <summary>
        /// Falls back to false, unlike most neighbouring switches, so the extra reward-geode pick
        /// is off unless the master switch is on and this entry is set.
        /// </summary>
        public static bool bonusItemEnable;
        /// <summary>
        /// Falls back to true, so the stronger adaptive armor applies by default.
        /// </summary>
        public static bool adaptiveArmorEnable;
        /// <summary>
        /// Falls back to true. The bind description gives the cap as halving the part of any hit
        /// above 15% of max HP, so against 10,000 max HP a 2,000 hit lands as 1,500 + (2,000 −
        /// 1,500) / 2 = 1,750.
        /// </summary>
        public static bool damageCapEnable;
        /// <summary>
        /// Falls back to true. Its entry is a plain checkbox without a restart flag, so a menu
        /// change reaches this field at once through the change handler.
        /// </summary>
        public static bool freezeImmunityEnable;
        /// <summary>
        /// Set to 1.5 on every UpdateConfigValues call, whatever the master switch says, so neither
        /// the stored settings nor the menu can change it.
        /// </summary>
        public static float freezeDamage;
        /// <summary>
        /// Falls back to true. Its entry is bound with a literal true rather than this field, which
        /// gives the same stored default.
        /// </summary>
        public static bool lunarRuinEnable;
        /// <summary>
        /// Falls back to 1.5, within a slider range of 0.5 to 5. Per its bind description 1 means
        /// +100% damage, so the default caps Lunar Ruin at +150%.
        /// </summary>
        public static float lunarRuinCap;
        /// <summary>
        /// Falls back to 0.75, within 0.25 to 1. The bind descriptions pair it with the per-skill
        /// switches slamEclipse, dashEclipse, offeringEclipse, rainEclipse, laserEclipse and
        /// devastatorEclipse, each of which opts one skill into this override.
        /// </summary>
        public static float eclipseCooldownMult;
        /// <summary>
        /// Phase health values. The fallbacks are base 1000, 1100 and 1200 with per-level 300, 330
        /// and 360, so phases 2 and 3 sit 10% and 20% above phase 1 (1000 × 1.1 = 1100, 300 × 1.2 =
        /// 360). All six entries are flagged restart-required in the menu.
        /// </summary>
        public static float fsBaseHP1;
        public static float fsLevelHP1;
        public static float fsBaseHP2;
        public static float fsLevelHP2;
        public static float fsBaseHP3;
        public static float fsLevelHP3;
        /// <summary>
        /// Armor falls back to 25 base and 0 per level, so by default it does not grow with level.
        /// Both entries are restart-required.
        /// </summary>
        public static float fsBaseArmor;
        public static float fsLevelArmor;
        /// <summary>
        /// Falls back to 0.9, within 0.5 to 2, which gives a strike radius 10% smaller than a
        /// multiplier of 1 would.
        /// </summary>
        public static float lightningRadiusMult;
        /// <summary>
        /// Falls back to 1.2 seconds, within 0.5 to 3. Its description calls it the delay before
        /// multipliers, and entries such as dashLightningDelay, leapDelay and
        /// thunderLightningDelayMult describe themselves as such multipliers.
        /// </summary>
        public static float baseLightningDelay;
        /// <summary>
        /// Falls back to 0.125, within 0.05 to 1. The description measures it in max HP, so each
        /// strike takes one eighth of a target's max HP before scaling.
        /// </summary>
        public static float lightningDamage;
        /// <summary>
        /// Both scaling switches fall back to true, so scalingMult affects delay and damage unless
        /// the master switch is on and they are cleared.
        /// </summary>
        public static bool lightningDelayScaling;
        public static bool lightningDamageScaling;
        /// <summary>
        /// Both fall back to true. The two entries are restart-required, so a menu change updates
        /// these fields at once while the menu flags a restart.
        /// </summary>
        public static bool lightningWarningFX;
        public static bool lightningShakeDisable;
        /// <summary>
        /// Knockback pulse settings. Fallbacks: detection range 22, timer 5 s, delay 3 s, cooldown
        /// 3 s, damage 0.75, force 10000 and radius 17.5.
        /// </summary>
        public static bool pulseEnable;
        public static float pulseDetection;
        public static float pulseTimer;
        public static float pulseDelay;
        public static float pulseCooldown;
        public static float pulseDamage;
        public static float pulseForce;
        public static float pulseRadius;
        /// <summary>
        /// Geode mechanics. Fallbacks: both switches true, a speed boost of 0.5 for 5 s, and regen
        /// of 0.05 of max HP per second for 2 s, which by the descriptions restores 0.05 × 2 = 10%
        /// of max HP over the buff.
        /// </summary>
        public static bool geodeEnable;
        public static bool geodeBuffs;
        public static float geodeSpeedMult;
        public static float geodeSpeedDuration;
        public static float geodeRegenAmount;
        public static float geodeRegenDuration;
        /// <summary>
        /// Falls back to true. Per its key 'Disable Halcyonite Laser', true means the tri-laser is
        /// turned off, the opposite sense of the Enable switches around it.
        /// </summary>
        public static bool halcLaser;
        /// <summary>
        /// HP and damage boost counts, where the descriptions make 1 equal +10%. The fallback of 10
        /// HP boosts gives +100% health, and 0 damage boosts leave damage as is. Menu sliders span
        /// 0 to 50.
        /// </summary>
        public static int halcHP;
        public static int halcDamage;
        /// <summary>
        /// Fissure Slam. Fallbacks: cooldown 5.5 s, one stock, windup multipliers 1.2 in phase 1
        /// and 1.8 in phases 2/3, a second-pattern delay of ×1.5, a 2 s ability lockout, 30°/s aim
        /// speed and 3 fissure columns.
        /// </summary>
        public static bool slamEnable;
        public static float slamCooldown;
        /// <summary>
        /// Opts this skill into eclipseCooldownMult. Falls back to true, as do the matching
        /// switches of the other five skills.
        /// </summary>
        public static bool slamEclipse;
        public static int slamStocks;
        public static float slamWindup1;
        public static float slamWindup2;
        public static float slamDelayMult;
        public static float slamAbilityDelay;
        public static float slamAimSpeed;
        public static int slamFissures;
        /// <summary>
        /// Corrupted Paths. Fallbacks: cooldown 7 s, windup 0.6 s, lightning delay ×0.4, dash armor
        /// on and a 0.5 s slam delay.
        /// </summary>
        public static bool dashEnable;
        public static float dashCooldown;
        public static bool dashEclipse;
        public static float dashWindup;
        public static float dashLightningDelay;
        public static bool dashArmor;
        public static float dashSlamDelay;
        /// <summary>
        /// Tainted Offering. Fallbacks: cooldown 6 s, stake and reduced projectile count on, spike
        /// speed 30, stake speed 45 and an aim speed of 10°/s.
        /// </summary>
        public static bool offeringEnable;
        public static float offeringCooldown;
        public static bool offeringEclipse;
        public static bool offeringStakeEnable;
        public static bool offeringProjectiles;
        public static float offeringSpikeSpeed;
        public static float offeringStakeSpeed;
        public static float offeringAimSpeed;
        /// <summary>
        /// Lunar Rain. Fallbacks: cooldown 20 s, windup 8 s, 10 crystals lasting 120 s,
        /// auto-detonate on, a 2.5 s detonation warning, damage 1.4 with falloff, and 1 fissure
        /// column per crystal.
        /// </summary>
        public static bool rainEnable;
        public static float rainCooldown;
        public static bool rainEclipse;
        public static float rainWindup;
        public static int crystalCount;
        public static float crystalDuration;
        public static bool crystalAutoDetonate;
        public static float crystalTimer;
        public static float crystalDamage;
        public static bool crystalFalloff;
        public static int crystalFissures;
        /// <summary>
        /// Overcharge multipliers fall back to 1.5 for radius and 1.25 for damage, so by the
        /// descriptions a default overcharged crystal explodes at 1.4 × 1.25 = 1.75 damage
        /// coefficient. Only the radius entry is restart-required.
        /// </summary>
        public static float crystalOverchargeRadius;
        public static float crystalOverchargeDamage;
        public static bool crystalOverchargeLight;
        /// <summary>
        /// Lunar Gaze cooldown and its eclipse switch. They are declared among the Lunar Rain
        /// fields but bound in the 'False Son - Lunar Gaze' section, with fallbacks of 35 s and
        /// true.
        /// </summary>
        public static float laserCooldown;
        public static bool laserEclipse;
        /// <summary>
        /// Leap cascade. Fallbacks: delay ×1.5, frequency 1, a 2.5 s duration, 4 to 5 strikes per
        /// volley, and ×0.7 in phase 3.
        /// </summary>
        public static bool leapEnable;
        public static float leapDelay;
        public static float leapFrequency;
        public static float leapDuration;
        public static int leapMin;
        public static int leapMax;
        public static float leapPlusMult;
        /// <summary>
        /// Laser. Fallbacks: 13 s duration, 3.25 damage per hit, a hit every 0.25 s, targeting
        /// decay every 0.2 s, and the light on at intensity 12. By the descriptions, a target held
        /// for the full 13 s at the default tick rate takes 13 / 0.25 = 52 hits.
        /// </summary>
        public static bool laserEnable;
        public static float laserDuration;
        public static float laserDamage;
        public static float laserTickRate;
        public static float laserDecayRate;
        public static bool laserLightEnable;
        public static float laserLightIntensity;
        /// <summary>
        /// FPS threshold for switching the laser light off. Unlike every other field, it is copied
        /// from its entry whenever UpdateConfigValues runs with SetValues false, even with the
        /// master switch off. It falls back to 10 only when the entry is null.
        /// </summary>
        public static float laserLightAutoDisable;
        /// <summary>
        /// Prime Devastator. Fallbacks: cooldown 45 s, and 6 orbs that take 4 s per lap of the
        /// arena and last 12 s (3 laps by the descriptions), with damage 1.5. The orb speed,
        /// duration, damage and count entries are restart-required.
        /// </summary>
        public static float devastatorCooldown;
        public static bool devastatorEclipse;
        public static bool devastatorOrbEnable;
        public static float devastatorOrbSpeed;
        public static float devastatorOrbDuration;
        public static float devastatorOrbDamage;
        public static int devastatorOrbCount;
        /// <summary>
        /// Devastator debuff. Fallbacks: a hit every 1 s, damage to False Son ×0.25 and to the
        /// Halcyonite ×2 while debuffed, and VFX on.
        /// </summary>
        public static bool devastatorDebuffEnable;
        public static float devastatorDebuffInterval;
        public static float devastatorDebuffFSMult;
        public static float devastatorDebuffHalcMult;
        public static bool devastatorDebuffVFX;
        /// <summary>
        /// Hard Mode switches. The artifact falls back to true and the two force flags to false, so
        /// Hard Mode is not forced by default.
        /// </summary>
        public static bool artifactEnable;
        public static bool forceHardMode;
        public static bool forceEclipse;
        /// <summary>
        /// Hard Mode general settings. The fallback of 5 health boosts at 10% each gives +50%
        /// health by the description, which also says the boosts affect the soft damage cap.
        /// </summary>
        public static bool thunderBonusItems;
        public static int thunderHPBoost;
        public static bool thunderSlowImmunity;
        /// <summary>
        /// Falls back to 1, leaving Hard Mode lightning delay unchanged. The slider spans 0.1 to 1,
        /// so the menu can only shorten it.
        /// </summary>
        public static float thunderLightningDelayMult;
        /// <summary>
        /// Passive lightning per phase: on for phase 1 and off for phases 2 and 3 by default.
        /// </summary>
        public static bool thunderPassiveLightning1;
        public static bool thunderPassiveLightning2;
        public static bool thunderPassiveLightning3;
        /// <summary>
        /// Lightning lines for phases 2 and 3. Both are on by default, striking every 10 s with a
        /// delay multiplier of 2.
        /// </summary>
        public static bool thunderLightningLine2;
        public static bool thunderLightningLine3;
        public static float thunderLightningLineDelayMult;
        public static float thunderLightningLineInterval;
        /// <summary>
        /// Falls back to 6 fissure columns per Hard Mode pulse.
        /// </summary>
        public static int thunderPulseFissures;
        /// <summary>
        /// Hard Mode geode settings. Fallbacks: barrier 0.25 and heal 0 as fractions in 0 to 1,
        /// elite Halcyonite on, adaptive armor off, 20 HP boosts (+200%), and two golems on with 5
        /// HP boosts (+50%).
        /// </summary>
        public static float thunderGeodeBarrier;
        public static float thunderGeodeHeal;
        public static bool thunderGeodeElite;
        public static bool thunderGeodeArmor;
        public static int thunderGeodeHP;
        public static bool thunderGeodeGolems;
        public static int thunderGeodeGolemHP;
        /// <summary>
        /// Hard Mode Fissure Slam. Fallbacks: phase-1 secondary patterns on, 8 scattered strikes at
        /// delay ×0.8, windup ×1 (unchanged), and 5 fissure columns in place of slamFissures' 3.
        /// </summary>
        public static bool thunderSlamPatterns;
        public static int thunderSlamScatters;
        public static float thunderSlamScatterDelay;
        public static int thunderSlamFissures;
        public static float thunderSlamWindupMult;
        /// <summary>
        /// Hard Mode Corrupted Paths. Fallbacks: the parry on for 0.4 s and limited to direct skill
        /// damage, the windup increased by 0.3 s, and use in phases 2/3 on a fixed 6 s cooldown.
        /// </summary>
        public static bool thunderDashParry;
        public static float thunderDashParryDuration;
        public static bool thunderDashParryAll;
        public static float thunderDashWindup;
        public static bool thunderDashEnable;
        public static float thunderDashCooldown;
        /// <summary>
        /// Hard Mode Tainted Offering. Fallbacks: projectile speed ×1.1, the raised projectile
        /// count off, and all-stakes on. By the descriptions the stake's base speed of 45 becomes
        /// 45 × 1.1 = 49.5 before distance scaling.
        /// </summary>
        public static float thunderOfferingSpeedMult;
        public static bool thunderOfferingProjectiles;
        public static bool thunderOfferingStakes;
        /// <summary>
        /// Hard Mode Lunar Rain. Fallbacks: 12 crystals instead of 10, 10 shards from each
        /// overcharged crystal, and 1 fissure column per crystal.
        /// </summary>
        public static int thunderCrystalCount;
        public static int thunderCrystalShards;
        public static int thunderCrystalFissures;
        /// <summary>
        /// Hard Mode Lunar Gaze. Fallbacks: a 16 s laser instead of 13 s, leap patterns on, and
        /// both leap multipliers at 1.
        /// </summary>
        public static float thunderLaserDuration;
        public static bool thunderLeapLightningPatterns;
        public static float thunderLeapLightningMult;
        public static float thunderLeapDurationMult;
        /// <summary>
        /// Hard Mode shockwave. Fallbacks: enabled, with 5 waves 0.1 s apart, so by its description
        /// the shockwave lasts 5 × 0.1 = 0.5 s; a 2.75 s delay and 2.5 damage per wave. Orb
        /// doubling is off.
        /// </summary>
        public static bool thunderShockwaveEnable;
        public static float thunderShockwaveDelay;
        public static float thunderShockwaveInterval;
        public static int thunderShockwaveCount;
        public static float thunderShockwaveDamage;
        public static bool thunderDevastatorOrbs;
        /// <summary>
        /// Eye of the Storm item. Fallbacks: enabled and shared, firing after 20 base damage, 3
        /// strikes of damage 5 spaced 0.25 s apart, a 0.5 s strike delay, and radius 6 within range
        /// 15.
        /// </summary>
        public static bool eyeEnable;
        public static bool eyeSharing;
        public static float eyeDamage;
        public static int eyeLightningCount;
        public static float eyeLightningDamage;
        public static float eyeLightningDelay;
        public static float eyeLightningInterval;
        public static float eyeLightningRadius;
        public static float eyeLightningRange;
        /// <summary>
        /// Aurelionite general changes. Regen falls back to 0.004 of max HP per second (0.4%), and
        /// the adaptive armor, fixed spawn and reduced stats switches fall back to true.
        /// </summary>
        public static bool auriEnable;
        public static float auriRegen;
        public static bool auriAdaptiveArmor;
        public static bool auriFixedSpawn;
        public static bool auriReducedStats;
        /// <summary>
        /// Fixed at 0.75 and 0.5 on every UpdateConfigValues call, whatever the master switch says.
        /// No bound entry feeds them.
        /// </summary>
        public static float auriDamageMultFS;
        public static float auriSpeedMultFS;
        /// <summary>
        /// Aurelionite stats fall back to 2200 base and 900 per-level health, and 20 base and 0
        /// per-level armor. The entries are restart-required.
        /// </summary>
        public static float auriBaseHP;
        public static float auriLevelHP;
        public static float auriBaseArmor;
        public static float auriLevelArmor;
        /// <summary>
        /// Stone Sword. Fallbacks: on, 1.2 s before the first sword, and 0.3 s between waves.
        /// </summary>
        public static bool auriSwordEnable;
        public static float auriSwordDelay;
        public static float auriSwordInterval;
        /// <summary>
        /// Gilded Crown. Fallbacks: on, 18 lasers normally and 12 in the False Son fight, 50°/s
        /// spin, a 10 s duration, damage 3 after a 1.5 s grace period, and armor bypass on.
        /// </summary>
        public static bool auriCrownEnable;
        public static int auriCrownLasers;
        public static int auriCrownLasersFS;
        public static float auriCrownSpinSpeed;
        public static float auriCrownDuration;
        public static float auriCrownDamage;
        public static float auriCrownDamageDelay;
        public static bool auriCrownBypassArmor;
        /// <summary>
        /// Luster Beam. Fallbacks: 8 projectiles per second of damage 1 at speed 100, spread 15°
        /// shrinking by 2° per second of charge, and a 3 s charge ending in a beam of damage 1.75,
        /// radius 3 and force 3500 that ignites. By the descriptions, a projectile at the end of
        /// the charge has 15 − 2 × 3 = 9° spread, and a full charge fires about 8 × 3 = 24
        /// projectiles.
        /// </summary>
        public static bool auriBeamEnable;
        public static float auriBeamFrequency;
        public static float auriBeamProjectileDamage;
        public static float auriBeamProjectileSpeed;
        public static float auriBeamProjectileSpread;
        public static float auriBeamProjectileAccuracy;
        public static float auriBeamDuration;
        public static float auriBeamDamage;
        public static float auriBeamRadius;
        public static float auriBeamForce;
        public static bool auriBeamIgnite;
        /// <summary>
        /// Gilded Coast. Fallbacks: a 150 s spawn timer less 20 s per beacon, armor of 100 base
        /// plus 100 per active beacon, beacons lasting 75 s and extended by 15 s per activation,
        /// gold ×1, and the bonus chest on. By the descriptions, two lit beacons skip 40 s and give
        /// 100 + 2 × 100 = 300 armor.
        /// </summary>
        public static bool coastEnable;
        public static float coastSpawnTimer;
        public static float coastSpawnReduction;
        public static float coastBaseArmor;
        public static float coastBeaconArmor;
        public static int coastBeaconTimer;
        public static int coastBeaconExtension;
        public static float coastGoldMult;
        public static bool coastBonusChest;
        /// <summary>
        /// Comma-separated stage names with no spaces. The fallback lists five stages and matches
        /// the literal default bound for its entry.
        /// </summary>
        public static string halcyonStages;
        /// <summary>
        /// Halcyon shrine chance multiplier, 1.15 by default. The stage-5 Meridian switch beside it
        /// falls back to true.
        /// </summary>
        public static float halcyonChanceMult;
        public static bool halcyonStage5;
        /// <summary>
        /// Prime Meridian. Fallbacks: reduced lightning on, spawn credits ×0.2, gold ×0.4, and
        /// geodes acting as combat shrines. By the descriptions each geode gives 50 credits plus 20
        /// for every earlier geode, so the third geode gives 50 + 2 × 20 = 90.
        /// </summary>
        public static bool meridianReduceLightning;
        public static float meridianSpawnMult;
        public static float meridianMoneyMult;
        public static bool meridianGeodeSpawns;
        public static float meridianGeodeCredits;
        public static float meridianGeodeScaling;
        /// <summary>
        /// Void Fields mini-geodes. Fallbacks: on, 3 geodes, light intensity 2 and range 15. Both
        /// light entries are restart-required.
        /// </summary>
        public static bool voidGeodes;
        /// <summary>
        /// UpdateConfigValues caps this at 9 even when the stored setting holds more. Per its
        /// description, 0 opens the portal right after clearing.
        /// </summary>
        public static int voidGeodeCount;
        public static float voidLightIntensity;
        public static float voidLightRange;

        /// <summary>
        /// Binds every entry against cfg, adds each one to the mod settings menu, and leaves the
        /// fields in their final state. Each call adds another menu option and another change
        /// handler per entry, so it is meant to run once with the plugin's config file.
        /// </summary>
        public static void SetupConfig(ConfigFile cfg)
        {
            // SetValues true keeps configsEnabled false, so every field gets its hard-coded value
            // without reading the still-null entries. The Bind calls below pass these fields as
            // defaults; without this call the stored settings would be seeded with the zero values
            // of unset fields.
            UpdateConfigValues(true);

            // Master switch, falling back to false. It is bound directly rather than through
            // RegisterConfigBool, so its checkbox gets no checkIfDisabled and stays clickable
            // while every helper-registered option is greyed out.
            enableConfigs = cfg.Bind("!!!IMPORTANT!!!", "Enable Configuration", false, "This mod is balanced around the default config values, and changing them could potentially lead to a less enjoyable experience. Enable at your own risk.");
            ModSettingsManager.AddOption(new CheckBoxOption(enableConfigs, new CheckBoxConfig()));
            // Flipping the switch re-runs UpdateConfigValues, which swaps every field between the
            // hard-coded values and the stored entry values in one pass.
            enableConfigs.SettingChanged += (entry, args) => { UpdateConfigValues(); };

            // Bound outside the helpers for the same reason as the master switch: this slider must
            // stay usable with the switch off, and UpdateConfigValues reads it regardless of the
            // switch. Its literal 10 matches the null fallback there.
            CFGlaserLightAutoDisable = cfg.Bind("!!!IMPORTANT!!!", "Laser Light FPS Threshold", 10f, "Automatically disables the Lunar Gaze Light VFX if your FPS dips below this value while it's active.");
            // Shows values such as '10FPS'. The 0 to 60 range limits the slider only.
            ModSettingsManager.AddOption(new SliderOption(CFGlaserLightAutoDisable, new SliderConfig { min = 0f, max = 60f, FormatString = "{0}FPS" }));
            CFGlaserLightAutoDisable.SettingChanged += (entry, args) => { UpdateConfigValues(); };

            // scalingMult already holds 1.2 from the first UpdateConfigValues call, so 1.2 becomes
            // the stored default. The min and max go only to the menu slider, because Bind gets a
            // plain description with no acceptable-value range; a hand-edited value outside 1 to 2
            // is read as is.
            CFGscalingMult = RegisterConfigFloat(cfg, "False Son", "Scaling Multiplier", scalingMult, "Lightning damage and strike speed are multiplied by this amount, based on how far into the run you are. Only has any effect past stage 5. Scaling level is set to 1/2/3 when False Son is fought past stages 5/8/10 during a run (basically the 2nd, 3rd, and 4th opportunities at which he could be fought).", 1f, 2f);
            // Booleans go through RegisterConfigBool, which adds a checkbox that CheckDisabled
            // greys out while the master switch is off.
            CFGbonusItemEnable = RegisterConfigBool(cfg, "False Son", "Bonus Rewards", bonusItemEnable, "Increases the number of items you can take from the False Son reward geode by 1.");
            CFGadaptiveArmorEnable = RegisterConfigBool(cfg, "False Son", "Improved Adaptive Armor", adaptiveArmorEnable, "Increases the adaptive armor that False Son has.");
            CFGdamageCapEnable = RegisterConfigBool(cfg, "False Son", "Soft Damage Cap", damageCapEnable, "Adds a soft damage cap to False Son, making it so that any instance of damage that deals more than 15% of his Max HP in a single hit has the excess damage halved.");
            CFGfreezeImmunityEnable = RegisterConfigBool(cfg, "False Son", "Freeze Immunity", freezeImmunityEnable, "Grants False Son an immunity to being frozen.");
            // One of several switches bound with a literal default instead of its field. Each such
            // literal here matches the hard-coded fallback in UpdateConfigValues, so a change to
            // either side should be mirrored on the other.
            CFGlunarRuinEnable = RegisterConfigBool(cfg, "False Son", "Enable Lunar Ruin Changes", true, "Enables the changes to the Lunar Ruin debuff. Also affects the False Son survivor.");
            CFGlunarRuinCap = RegisterConfigFloat(cfg, "False Son", "Lunar Ruin Damage Cap", lunarRuinCap, "The max bonus damage multiplier achievable with Lunar Ruin (1 = 100% bonus damage).", 0.5f, 5f);
            CFGeclipseMult = RegisterConfigFloat(cfg, "False Son", "Eclipse 7 Multiplier Override", eclipseCooldownMult, "Overrides the original Eclipse 7 cooldown multiplier with this one for False Son's skills. Each individual skill can be opted out of this change.", 0.25f, 1f);
            // The trailing false, true means no percent format and a restart-required flag. The
            // menu marks the option, but the change handler still recomputes the fields at once.
            CFGfsBaseHP1 = RegisterConfigFloat(cfg, "False Son", "Phase 1 Base Health", fsBaseHP1, "False Son's base max health during phase 1.", 100f, 5000f, false, true);
            CFGfsBaseHP2 = RegisterConfigFloat(cfg, "False Son", "Phase 2 Base Health", fsBaseHP2, "False Son's base max health during phase 2.", 100f, 5000f, false, true);
            CFGfsBaseHP3 = RegisterConfigFloat(cfg, "False Son", "Phase 3 Base Health", fsBaseHP3, "False Son's base max health during phase 3.", 100f, 5000f, false, true);
            CFGfsLevelHP1 = RegisterConfigFloat(cfg, "False Son", "Phase 1 Level Health", fsLevelHP1, "False Son's max health per level during phase 1.", 50f, 1500f, false, true);
            CFGfsLevelHP2 = RegisterConfigFloat(cfg, "False Son", "Phase 2 Level Health", fsLevelHP2, "False Son's max health per level during phase 2.", 50f, 1500f, false, true);
            CFGfsLevelHP3 = RegisterConfigFloat(cfg, "False Son", "Phase 3 Level Health", fsLevelHP3, "False Son's max health per level during phase 3.", 50f, 1500f, false, true);
            CFGfsBaseArmor = RegisterConfigFloat(cfg, "False Son", "Base Armor", fsBaseArmor, "False Son's base armor.", 0f, 150f, false, true);
            CFGfsLevelArmor = RegisterConfigFloat(cfg, "False Son", "Level Armor", fsLevelArmor, "False Son's armor per level.", 0f, 50f, false, true);

            CFGlightningRadiusMult = RegisterConfigFloat(cfg, "False Son - Lightning Changes", "Lightning Radius Multiplier", lightningRadiusMult, "Size multiplier for the lightning strikes.", 0.5f, 2f);
            CFGbaseLightningDelay = RegisterConfigFloat(cfg, "False Son - Lightning Changes", "Base Lightning Delay", baseLightningDelay, "Base amount of time (before multipliers) that it takes for lightning to strike.", 0.5f, 3f);
            CFGlightningDamage = RegisterConfigFloat(cfg, "False Son - Lightning Changes", "Lightning Damage", lightningDamage, "Amount of Max HP damage that each lightning strike deals.", 0.05f, 1f);
            CFGlightningDelayScaling = RegisterConfigBool(cfg, "False Son - Lightning Changes", "Lightning Delay Scaling", lightningDelayScaling, "Makes lightning delay scale based on how far you are into a run, using the Scaling Multiplier.");
            CFGlightningDamageScaling = RegisterConfigBool(cfg, "False Son - Lightning Changes", "Lightning Damage Scaling", lightningDamageScaling, "Makes lightning damage scale based on how far you are into a run, using the Scaling Multiplier.");
            // The trailing true flags this visual toggle as restart-required. The field still
            // updates at once through the change handler.
            CFGlightningWarningFX = RegisterConfigBool(cfg, "False Son - Lightning Changes", "Lightning Warning VFX", lightningWarningFX, "Makes the lightning warning effect change colour right before it's about to strike.", true);
            CFGlightningShakeDisable = RegisterConfigBool(cfg, "False Son - Lightning Changes", "Disable Lightning Screen Shake", lightningShakeDisable, "Removes the screen shake effects from lightning strikes.", true);

            // Bound with a literal true, which matches pulseEnable's fallback.
            CFGpulseEnable = RegisterConfigBool(cfg, "False Son - Knockback Pulse", "Enable Pulse", true, "Enables the knockback pulse.");
            // Pulse slider ranges: detection 15 to 50 and radius 10 to 50, around the defaults of
            // 22 and 17.5. The timing sliders all start at 1 s.
            CFGpulseDetection = RegisterConfigFloat(cfg, "False Son - Knockback Pulse", "Detection Range", pulseDetection, "The detection range of the knockback pulse.", 15f, 50f);
            CFGpulseTimer = RegisterConfigFloat(cfg, "False Son - Knockback Pulse", "Pulse Timer", pulseTimer, "The amount of time a player needs to spend in the detection range before the pulse starts to fire.", 1f, 10f);
            CFGpulseDelay = RegisterConfigFloat(cfg, "False Son - Knockback Pulse", "Pulse Delay", pulseDelay, "The amount of time it takes for the pulse to fire after being activated.", 1f, 10f);
            CFGpulseCooldown = RegisterConfigFloat(cfg, "False Son - Knockback Pulse", "Pulse Cooldown", pulseCooldown, "The amount of time it takes before the pulse can start detecting players again after firing.", 1f, 15f);
            CFGpulseDamage = RegisterConfigFloat(cfg, "False Son - Knockback Pulse", "Pulse Damage", pulseDamage, "The base damage dealt by the pulse.", 0.01f, 5f);
            CFGpulseForce = RegisterConfigFloat(cfg, "False Son - Knockback Pulse", "Pulse Knockback Force", pulseForce, "The knockback force inflicted by the pulse.", 5000f, 20000f);
            CFGpulseRadius = RegisterConfigFloat(cfg, "False Son - Knockback Pulse", "Pulse Radius", pulseRadius, "The blast radius of the knockback pulse.", 10f, 50f);

            // Restart-required toggle for the geode changes. The Halcyonite laser, HP and damage
            // entries below share its section.
            CFGgeodeEnable = RegisterConfigBool(cfg, "False Son - Geode Mechanics", "Enable Changes", true, "Enables the changes to the geode mechanics during the False Son fight.", true);
            CFGgeodeBuffs = RegisterConfigBool(cfg, "False Son - Geode Mechanics", "Enable Geode Buffs", true, "Enables the buffs granted to the player when a geode is used.");
            CFGgeodeSpeedMult = RegisterConfigFloat(cfg, "False Son - Geode Mechanics", "Geode Speed Boost", geodeSpeedMult, "Speed bonus from the geode speed buff.", 0.1f, 1f);
            CFGgeodeSpeedDuration = RegisterConfigFloat(cfg, "False Son - Geode Mechanics", "Geode Speed Duration", geodeSpeedDuration, "Duration of the geode speed buff.", 1f, 10f);
            CFGgeodeRegenAmount = RegisterConfigFloat(cfg, "False Son - Geode Mechanics", "Geode Regen Boost", geodeRegenAmount, "Percentage of Max HP to regen per second.", 0.01f, 0.2f);
            CFGgeodeRegenDuration = RegisterConfigFloat(cfg, "False Son - Geode Mechanics", "Geode Regen Duration", geodeRegenDuration, "Duration of the geode regen buff.", 1f, 5f);
            CFGhalcLaser = RegisterConfigBool(cfg, "False Son - Geode Mechanics", "Disable Halcyonite Laser", halcLaser, "Disables the tri-laser attack from the Halcyonite spawned by the geodes.");
            // RegisterConfigInt gives an integer slider, here 0 to 50 boosts, so the menu offers
            // no fractional boosts.
            CFGhalcHP = RegisterConfigInt(cfg, "False Son - Geode Mechanics", "Halcyonite HP Boosts", halcHP, "Amount of HP Boosts for the Halcyonite to get (1 = 10% bonus).", 0, 50);
            CFGhalcDamage = RegisterConfigInt(cfg, "False Son - Geode Mechanics", "Halcyonite Damage Bonus", halcDamage, "Amount of Damage Boosts for the Halcyonite to get (1 = 10% bonus).", 0, 50);

            // Every skill section opens with an 'Enable Changes' key. BepInEx names an entry by
            // section and key together, so the repeats across sections do not clash.
            CFGslamEnable = RegisterConfigBool(cfg, "False Son - Fissure Slam", "Enable Changes", true, "Enables the changes to Fissure Slam.", true);
            // Each of the six skill cooldown entries uses a 1 to 100 s slider.
            CFGslamCooldown = RegisterConfigFloat(cfg, "False Son - Fissure Slam", "Cooldown", slamCooldown, "Cooldown time of this skill.", 1f, 100f);
            // Bound with a literal true, which matches slamEclipse's fallback.
            CFGslamEclipse = RegisterConfigBool(cfg, "False Son - Fissure Slam", "Use New Eclipse 7 Multiplier", true, "Enables the Eclipse 7 Multiplier Override for this skill.");
            // Integer slider from 1 to 5 stocks, falling back to 1.
            CFGslamStocks = RegisterConfigInt(cfg, "False Son - Fissure Slam", "Skill Stocks", slamStocks, "The number of stocks for this skill.", 1, 5);
            CFGslamWindup1 = RegisterConfigFloat(cfg, "False Son - Fissure Slam", "Phase 1 Windup", slamWindup1, "Windup time multiplier for phase 1.", 0.5f, 3f);
            CFGslamWindup2 = RegisterConfigFloat(cfg, "False Son - Fissure Slam", "Phase 2/3 Windup", slamWindup2, "Windup time multiplier for phases 2/3.", 0.5f, 3f);
            // Slider 1 to 2.5, around the 1.5 fallback.
            CFGslamDelayMult = RegisterConfigFloat(cfg, "False Son - Fissure Slam", "Lightning Pattern 2 Delay Multiplier", slamDelayMult, "Lightning delay multiplier for the second lightning pattern.", 1f, 2.5f);
            // 0 is allowed and removes the lockout. The fallback is 2 s.
            CFGslamAbilityDelay = RegisterConfigFloat(cfg, "False Son - Fissure Slam", "Ability Lockout Time", slamAbilityDelay, "Amount of time that False Son is unable to use his abilities after slamming.", 0f, 3f);
            // Aim speed in degrees per second, with a 5 to 180 slider and a fallback of 30.
            CFGslamAimSpeed = RegisterConfigFloat(cfg, "False Son - Fissure Slam", "Aim Speed", slamAimSpeed, "Degrees per second that False Son is able to rotate during the slam windup.", 5f, 180f);
            // 0 to 6 fissure columns, falling back to 3. Per its description, Hard Mode uses
            // thunderSlamFissures instead.
            CFGslamFissures = RegisterConfigInt(cfg, "False Son - Fissure Slam", "Fissure Column Count", slamFissures, "Amount of Fissure Columns spawned by the slam.", 0, 6);

            // Same section layout as Fissure Slam: a restart-required enable switch, a cooldown
            // and an eclipse switch come first.
            CFGdashEnable = RegisterConfigBool(cfg, "False Son - Corrupted Paths", "Enable Changes", true, "Enables the changes to Corrupted Paths.", true);
            CFGdashCooldown = RegisterConfigFloat(cfg, "False Son - Corrupted Paths", "Cooldown", dashCooldown, "Cooldown time of this skill.", 1f, 100f);
            CFGdashEclipse = RegisterConfigBool(cfg, "False Son - Corrupted Paths", "Use New Eclipse 7 Multiplier", true, "Enables the Eclipse 7 Multiplier Override for this skill.");
            // Windup slider 0.2 to 2 s, around the 0.6 s fallback.
            CFGdashWindup = RegisterConfigFloat(cfg, "False Son - Corrupted Paths", "Dash Windup Time", dashWindup, "Windup time of the dash.", 0.2f, 2f);
            CFGdashLightningDelay = RegisterConfigFloat(cfg, "False Son - Corrupted Paths", "Lightning Delay Multiplier", dashLightningDelay, "Lightning delay multiplier for the lightning spawned by the dash.", 0.2f, 2f);
            CFGdashArmor = RegisterConfigBool(cfg, "False Son - Corrupted Paths", "Dash Armor", dashArmor, "Gives False Son an armor boost during the dash.");
            // A slam delay of 0 is allowed. The fallback is 0.5 s.
            CFGdashSlamDelay = RegisterConfigFloat(cfg, "False Son - Corrupted Paths", "Slam Delay Time", dashSlamDelay, "Delay time before False Son slams after using the dash.", 0f, 1.5f);

            CFGofferingEnable = RegisterConfigBool(cfg, "False Son - Tainted Offering", "Enable Changes", true, "Enables the changes to Tainted Offering.", true);
            CFGofferingCooldown = RegisterConfigFloat(cfg, "False Son - Tainted Offering", "Cooldown", offeringCooldown, "Cooldown time of this skill.", 1f, 100f);
            CFGofferingEclipse = RegisterConfigBool(cfg, "False Son - Tainted Offering", "Use New Eclipse 7 Multiplier", true, "Enables the Eclipse 7 Multiplier Override for this skill.");
            CFGofferingStakeEnable = RegisterConfigBool(cfg, "False Son - Tainted Offering", "Lunar Stake", true, "Replaces the central projectile with a lunar stake.");
            // The fallback of true gives 5 projectiles. thunderOfferingProjectiles can raise Hard
            // Mode back to 9, by its description.
            CFGofferingProjectiles = RegisterConfigBool(cfg, "False Son - Tainted Offering", "Reduce Projectile Count", true, "Reduces the number of projectiles from 9 to 5.");
            // Both speed sliders span 10 to 100, around fallbacks of 30 for spikes and 45 for the
            // stake.
            CFGofferingSpikeSpeed = RegisterConfigFloat(cfg, "False Son - Tainted Offering", "Spike Projectile Speed", offeringSpikeSpeed, "Base projectile speed of the lunar spikes. Scales based on False Son's distance to his target.", 10f, 100f);
            CFGofferingStakeSpeed = RegisterConfigFloat(cfg, "False Son - Tainted Offering", "Stake Projectile Speed", offeringStakeSpeed, "Base projectile speed of the lunar stake. Scales based on False Son's distance to his target.", 10f, 100f);
            CFGofferingAimSpeed = RegisterConfigFloat(cfg, "False Son - Tainted Offering", "Aim Speed", offeringAimSpeed, "Degrees per second that False Son is able to rotate during the tainted offering windup.", 5f, 180f);

            // Restart-required enable switch for the Lunar Rain changes.
            CFGrainEnable = RegisterConfigBool(cfg, "False Son - Lunar Rain", "Enable Changes", true, "Enables the changes to Lunar Rain.", true);
            CFGrainCooldown = RegisterConfigFloat(cfg, "False Son - Lunar Rain", "Cooldown", rainCooldown, "Cooldown time of this skill.", 1f, 100f);
            CFGrainEclipse = RegisterConfigBool(cfg, "False Son - Lunar Rain", "Use New Eclipse 7 Multiplier", true, "Enables the Eclipse 7 Multiplier Override for this skill.");
            CFGrainWindup = RegisterConfigFloat(cfg, "False Son - Lunar Rain", "Windup Time", rainWindup, "Windup time of Lunar Rain.", 1f, 15f);
            // Integer slider 5 to 20, falling back to 10. The Hard Mode count slider starts at 10
            // instead.
            CFGcrystalCount = RegisterConfigInt(cfg, "False Son - Lunar Rain", "Crystal Count", crystalCount, "The number of crystals to spawn.", 5, 20);
            // The duration is written to the crystal prefab once, at load, so it needs a restart.
            CFGcrystalDuration = RegisterConfigFloat(cfg, "False Son - Lunar Rain", "Crystal Duration", crystalDuration, "Time before each crystal automatically detonates.", 5f, 200f, false, true);
            CFGcrystalAutoDetonate = RegisterConfigBool(cfg, "False Son - Lunar Rain", "Auto-Detonate Crystals", crystalAutoDetonate, "Automatically detonate all remaining crystals each time Lunar Rain is used.");
            CFGcrystalTimer = RegisterConfigFloat(cfg, "False Son - Lunar Rain", "Crystal Detonation Timer", crystalTimer, "Warning time after a crystal begins detonating.", 0.5f, 4f);
            CFGcrystalDamage = RegisterConfigFloat(cfg, "False Son - Lunar Rain", "Crystal Damage", crystalDamage, "Base damage coefficient of the crystal explosions.", 0.5f, 10f);
            // Bound with a literal true, which matches crystalFalloff's fallback.
            CFGcrystalFalloff = RegisterConfigBool(cfg, "False Son - Lunar Rain", "Crystal Damage Falloff", true, "Changes crystal explosions to have half-linear damage falloff (instead of no falloff).");
            CFGcrystalFissures = RegisterConfigInt(cfg, "False Son - Lunar Rain", "Crystal Fissure Column Count", crystalFissures, "Amount of Fissure Columns to fire around each crystal when spawned.", 0, 6);
            // Only the overcharge radius is restart-required; the damage multiplier beside it is
            // not.
            CFGcrystalOverchargeRadius = RegisterConfigFloat(cfg, "False Son - Lunar Rain", "Crystal Overcharge Radius Multiplier", crystalOverchargeRadius, "Explosion radius multiplier when a crystal is overcharged.", 1f, 3f, false, true);
            CFGcrystalOverchargeDamage = RegisterConfigFloat(cfg, "False Son - Lunar Rain", "Crystal Overcharge Damage Multiplier", crystalOverchargeDamage, "Explosion damage multiplier when a crystal is overcharged.", 1f, 3f);
            CFGcrystalOverchargeLight = RegisterConfigBool(cfg, "False Son - Lunar Rain", "Enable Overcharge Light VFX", true, "Enables the light VFX for when a crystal is overcharged.");

            // The Lunar Gaze cooldown and eclipse switch share this section with the leap and
            // laser entries, each under a distinct key.
            CFGlaserCooldown = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Cooldown", laserCooldown, "Cooldown time of this skill.", 1f, 100f);
            CFGlaserEclipse = RegisterConfigBool(cfg, "False Son - Lunar Gaze", "Use New Eclipse 7 Multiplier", true, "Enables the Eclipse 7 Multiplier Override for this skill.");

            // Restart-required, like the laser toggle below.
            CFGleapEnable = RegisterConfigBool(cfg, "False Son - Lunar Gaze", "Enable Leap Changes", true, "Enables the changes to the Lunar Gaze leap.", true);
            CFGleapDelay = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Leap Lightning Delay Multiplier", leapDelay, "Lightning delay multiplier for the lunar gaze leap.", 0.5f, 5f);
            CFGleapFrequency = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Leap Lightning Frequency", leapFrequency, "Frequency multiplier of the leap lightning volleys. Increasing this value increases the maximum amount of lightning volleys from the leap that can be on screen at once.", 0.1f, 2f);
            CFGleapDuration = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Leap Lightning Duration", leapDuration, "Amount of time that the leap lightning cascade lasts for.", 1f, 5f);
            // The min and max strike counts each use an integer slider from 1 to 10, with
            // fallbacks of 4 and 5.
            CFGleapMin = RegisterConfigInt(cfg, "False Son - Lunar Gaze", "Leap Lightning Min Strikes", leapMin, "The minimum number of lightning strikes that can be spawned per volley from the leap.", 1, 10);
            CFGleapMax = RegisterConfigInt(cfg, "False Son - Lunar Gaze", "Leap Lightning Max Strikes", leapMax, "The maximum number of lightning strikes that can be spawned per volley from the leap.", 1, 10);
            // The fallback of 0.7 means phase 3 spawns 70% as much leap lightning. The slider
            // spans 0.25 to 2.
            CFGleapPlusMult = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Leap Lightning Phase 3 Multiplier", leapPlusMult, "Multiplies the amount of lightning spawned by the leap during phase 3, to account for the smaller arena.", 0.25f, 2f);

            CFGlaserEnable = RegisterConfigBool(cfg, "False Son - Lunar Gaze", "Enable Laser Changes", true, "Enables the changes to the Lunar Gaze laser.", true);
            // Laser duration slider 5 to 30 s, falling back to 13. The Hard Mode duration slider
            // spans 10 to 25.
            CFGlaserDuration = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Laser Duration", laserDuration, "Duration of the Lunar Gaze laser.", 5f, 30f);
            CFGlaserDamage = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Laser Damage", laserDamage, "Base damage coefficient per hit from the laser.", 0.5f, 15f);
            // Tick slider 0.1 to 1 s. Its description also ties it to how fast targeting builds
            // up.
            CFGlaserTickRate = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Laser Tick Rate", laserTickRate, "Time between hits from the laser. Also impacts how fast targeting builds up.", 0.1f, 1f);
            CFGlaserDecayRate = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Laser Targeting Decay Rate", laserDecayRate, "The amount of time between stacks of the laser targeting debuff being removed.", 0.1f, 1f);
            // Bound with a literal true, which matches the null-guarded fallback in
            // UpdateConfigValues.
            CFGlaserLightEnable = RegisterConfigBool(cfg, "False Son - Lunar Gaze", "Enable Laser Light/Shadow VFX", true, "Enables the light emission from the meridian statue during Lunar Gaze. If you're experiencing frame drops or general performance issues, try disabling this.");
            CFGlaserLightIntensity = RegisterConfigFloat(cfg, "False Son - Lunar Gaze", "Laser Light/Shadow VFX Intensity", laserLightIntensity, "Intensity of the laser light effects.", 1f, 50f);

            // Devastator cooldown slider 1 to 100 s, falling back to 45.
            CFGdevastatorCooldown = RegisterConfigFloat(cfg, "False Son - Prime Devastator", "Cooldown", devastatorCooldown, "Cooldown time of this skill.", 1f, 100f);
            CFGdevastatorEclipse = RegisterConfigBool(cfg, "False Son - Prime Devastator", "Use New Eclipse 7 Multiplier", true, "Enables the Eclipse 7 Multiplier Override for this skill.");

            CFGdevastatorOrbEnable = RegisterConfigBool(cfg, "False Son - Prime Devastator", "Enable Orb Changes", true, "Enables the changes to the Prime Devastator orbs.", true);
            // The trailing false, true marks the orb speed, duration and damage entries
            // restart-required.
            CFGdevastatorOrbSpeed = RegisterConfigFloat(cfg, "False Son - Prime Devastator", "Orb Speed", devastatorOrbSpeed, "The amount of time that it takes for a Prime Devastator orb to do a full rotation of the arena (lower value = faster orb).", 0.5f, 10f, false, true);
            CFGdevastatorOrbDuration = RegisterConfigFloat(cfg, "False Son - Prime Devastator", "Orb Duration", devastatorOrbDuration, "The duration of each Prime Devastator orb.", 3f, 30f, false, true);
            CFGdevastatorOrbDamage = RegisterConfigFloat(cfg, "False Son - Prime Devastator", "Orb Damage", devastatorOrbDamage, "The base damage coefficient for each Prime Devastator orb.", 0.5f, 10f, false, true);
            // This true is RegisterConfigInt's restart parameter, since the integer helper has no
            // percent parameter.
            CFGdevastatorOrbCount = RegisterConfigInt(cfg, "False Son - Prime Devastator", "Orb Count", devastatorOrbCount, "The amount of orbs for Prime Devastator to spawn.", 1, 10, true);

            CFGdevastatorDebuffEnable = RegisterConfigBool(cfg, "False Son - Prime Devastator", "Enable Debuff Changes", true, "Enables the changes to the Prime Devastator debuff.", true);
            // Restart-required debuff tick from 0.1 to 5 s, falling back to 1.
            CFGdevastatorDebuffInterval = RegisterConfigFloat(cfg, "False Son - Prime Devastator", "Debuff Tick Rate", devastatorDebuffInterval, "Time between hits from the new debuff.", 0.1f, 5f, false, true);
            // The False Son multiplier slider stays at or below 1 and the Halcyonite one at or
            // above 1. Through the menu, the debuff can therefore only lower False Son's damage
            // taken and raise the Halcyonite's.
            CFGdevastatorDebuffFSMult = RegisterConfigFloat(cfg, "False Son - Prime Devastator", "Debuff Damage Multiplier (False Son)", devastatorDebuffFSMult, "Multiplier for damage dealt to False Son while debuffed.", 0.1f, 1f);
            CFGdevastatorDebuffHalcMult = RegisterConfigFloat(cfg, "False Son - Prime Devastator", "Debuff Damage Multiplier (Halcyonite)", devastatorDebuffHalcMult, "Multiplier for damage dealt to the Geode Mechanics Halcyonite while debuffed.", 1f, 5f);
            CFGdevastatorDebuffVFX = RegisterConfigBool(cfg, "False Son - Prime Devastator", "Enable Debuff VFX", true, "Enables the screen-wide VFX for when you're inflicted with the new debuff (same VFX as the old debuff).", true);

            // Restart-required. Its description says Hard Mode is still reachable with the
            // artifact off.
            CFGartifactEnable = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Enable Artifact", true, "Enables the Artifact. If disabled, you can still do Hard Mode using other configs or the Artifact of Thunder puzzle.", true);
            // Both force flags are bound with a literal false, which matches their fallbacks.
            CFGforceHardMode = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Force Hard Mode", false, "Forces Hard Mode to be enabled, regardless of whether the Artifact of Thunder is enabled.");
            CFGforceEclipse = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Force Hard Mode on Eclipse 8", false, "Forces Hard Mode to be enabled when playing on Eclipse 8.");

            CFGthunderBonusItems = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "General - Bonus Rewards", true, "Increases the number of items you can take from the False Son reward geode from 1 to 3 in Hard Mode.");
            // Integer slider from 0 to 20 health boosts, falling back to 5.
            CFGthunderHPBoost = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "General - Health Boosts", thunderHPBoost, "The amount of health boosts for False Son to recieve during Hard Mode (1 = 10% boost). Also impacts the soft damage cap.", 0, 20);

            // Slider 0.1 to 1, falling back to 1.
            CFGthunderLightningDelayMult = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Lightning Delay Multiplier", thunderLightningDelayMult, "Multiplier to the lightning strike delay time for pretty much all lightning during Hard Mode. Unchanged by default.", 0.1f, 1f);
            CFGthunderPassiveLightning1 = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Phase 1 Passive Lightning", true, "Enables standard passive lightning during phase 1 in Hard Mode.");
            // Phases 2 and 3 default off; they are bound with a literal false that matches their
            // fallbacks.
            CFGthunderPassiveLightning2 = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Phase 2 Passive Lightning", false, "Enables standard passive lightning during phase 2 in Hard Mode. Off by default.");
            CFGthunderPassiveLightning3 = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Phase 3 Passive Lightning", false, "Enables standard passive lightning during phase 3 in Hard Mode. Off by default.");
            CFGthunderLightningLine2 = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Phase 2 Lightning Line", true, "Enables the passive lightning line that starts striking in phase 2 (persists into phase 3).");
            CFGthunderLightningLine3 = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Phase 3 Lightning Line", true, "Enables the passive lightning line that starts striking in phase 3.");
            // Line delay multiplier 0.5 to 5, falling back to 2. The interval spans 1 to 20 s,
            // falling back to 10.
            CFGthunderLightningLineDelayMult = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Lightning Line Delay Multiplier", thunderLightningLineDelayMult, "The delay multiplier for the lightning lines.", 0.5f, 5f);
            CFGthunderLightningLineInterval = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Lightning Changes - Lightning Line Interval", thunderLightningLineInterval, "Time between lightning line strikes. Impacted by the scaling multiplier if lightning delay scaling is enabled.", 1f, 20f);

            // 0 to 20 columns, falling back to 6.
            CFGthunderPulseFissures = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Knockback Pulse - Fissure Count", thunderPulseFissures, "Number of Fissure Columns to spawn each time the Knockback Pulse fires in Hard Mode.", 0, 20);

            // Barrier and heal are 0 to 1 sliders, with fallbacks of 0.25 and 0.
            CFGthunderGeodeBarrier = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Geode Mechanics - Barrier", thunderGeodeBarrier, "Amount of Barrier for False Son to recieve whenever a geode is broken in Hard Mode.", 0f, 1f);
            CFGthunderGeodeHeal = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Geode Mechanics - Healing", thunderGeodeHeal, "Amount of Healing for False Son to recieve whenever a geode is broken in Hard Mode. Off by default.", 0f, 1f);
            CFGthunderGeodeElite = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Geode Mechanics - Elite Halcyonite", true, "Gives the Halcyonite a random T1 Elite Aspect in Hard Mode (excluding mending).");
            CFGthunderGeodeArmor = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Geode Mechanics - Adaptive Armor", false, "Gives the Halcyonite adaptive armor in Hard Mode. Off by default.");
            // Integer slider 0 to 50, falling back to 20.
            CFGthunderGeodeHP = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Geode Mechanics - HP Boosts", thunderGeodeHP, "Amount of HP Boosts for the Halcyonite to get in Hard Mode (1 = 10% bonus).", 0, 50);
            CFGthunderGeodeGolems = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Geode Mechanics - Golems", true, "Causes 2 Stone Golems to spawn alongside the Halcyonite in Hard Mode.");
            // Golem HP boosts 0 to 50, falling back to 5.
            CFGthunderGeodeGolemHP = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Geode Mechanics - Golem HP Boosts", thunderGeodeGolemHP, "Amount of HP Boosts for the Golems to get (1 = 10% bonus).", 0, 50);

            CFGthunderSlamPatterns = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Fissure Slam - Phase 1 Secondary Lightning Patterns", true, "Causes Fissure Slam to use the phase 2/3 lightning patterns during phase 1 in Hard Mode, as well as the increased windup time.");
            // 0 to 15 strikes, falling back to 8.
            CFGthunderSlamScatters = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Fissure Slam - Lightning Scatter Count", thunderSlamScatters, "Amount of lightning strikes to be scattered around False Son while charging up Fissure Slam during phases 2/3 in Hard Mode.", 0, 15);
            CFGthunderSlamScatterDelay = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Fissure Slam - Lightning Scatter Delay Multiplier", thunderSlamScatterDelay, "Lightning delay multiplier for the Hard Mode lightning scatters.", 0.1f, 2f);
            CFGthunderSlamFissures = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Fissure Slam - Fissure Count", thunderSlamFissures, "Amount of Fissure Columns spawned by the slam in Hard Mode.", 0, 20);
            // Windup multiplier 0.25 to 1, falling back to 1, so the menu can only shorten the
            // Hard Mode windup.
            CFGthunderSlamWindupMult = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Fissure Slam - Windup Multiplier", thunderSlamWindupMult, "Windup multiplier for the slam in Hard Mode. Unchanged by default.", 0.25f, 1f);

            CFGthunderDashParry = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Corrupted Paths - Enable Parry", true, "Enables the parry for Corrupted Paths in Hard Mode.");
            // Bound with a literal false, which matches thunderDashParryAll's fallback.
            CFGthunderDashParryAll = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Corrupted Paths - Parry Everything", false, "Removes the check that makes the parry only proc on direct skill damage. Off by default.");
            // 0.1 to 1.5 s, falling back to 0.4.
            CFGthunderDashParryDuration = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Corrupted Paths - Parry Duration", thunderDashParryDuration, "Duration of the parry.", 0.1f, 1.5f);
            CFGthunderDashWindup = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Corrupted Paths - Windup Increase", thunderDashWindup, "Increases the duration of the Corrupted Paths windup in Hard Mode.", 0f, 1.5f);
            CFGthunderDashEnable = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Corrupted Paths - Enable in Phases 2/3", true, "Allows False Son to use Corrupted Paths during phases 2/3 in Hard Mode.");
            // 0 to 20 s, falling back to 6.
            CFGthunderDashCooldown = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Corrupted Paths - Phase 2/3 Cooldown", thunderDashCooldown, "Corrupted Paths cooldown during phases 2/3 in Hard Mode. Unaffected by cooldown modifiers.", 0f, 20f);

            // 1 to 3, falling back to 1.1.
            CFGthunderOfferingSpeedMult = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Tainted Offering - Projectile Speed Multiplier", thunderOfferingSpeedMult, "Increases the speed of the Tainted Offering projectiles in Hard Mode.", 1f, 3f);
            CFGthunderOfferingProjectiles = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Tainted Offering - Increase Projectile Count", false, "Increases the number of projectiles fired from 5 to 9 in Hard Mode, regardless of the normal mode setting. Off by default.");
            CFGthunderOfferingStakes = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Tainted Offering - Oops! All Lunar Stakes", true, "Replaces every projectile from Tainted Offering with a Lunar Stake in Hard Mode.");

            // 10 to 25 crystals, falling back to 12.
            CFGthunderCrystalCount = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Lunar Rain - Crystal Count", thunderCrystalCount, "Amount of crystals for Lunar Rain to spawn in Hard Mode.", 10, 25);
            // 5 to 30 shards, falling back to 10.
            CFGthunderCrystalShards = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Lunar Rain - Crystal Shards", thunderCrystalShards, "Amount of Lunar Shards fired from Overcharged Lunar Rain crystals in Hard Mode.", 5, 30);
            CFGthunderCrystalFissures = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Lunar Rain - Crystal Fissures", thunderCrystalFissures, "Amount of Fissure Columns fired from each spawned Lunar Rain crystal in Hard Mode. Unchanged by default.", 1, 15);

            // 10 to 25 s, falling back to 16.
            CFGthunderLaserDuration = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Lunar Gaze - Laser Duration", thunderLaserDuration, "Duration of the Lunar Gaze laser in Hard Mode.", 10f, 25f);
            CFGthunderLeapLightningPatterns = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Lunar Gaze - Lightning Patterns", true, "Enables the lightning patterns from the Lunar Gaze leap in Hard Mode.");
            // 0.5 to 2, falling back to 1.
            CFGthunderLeapLightningMult = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Lunar Gaze - Leap Lightning Multiplier", thunderLeapLightningMult, "Multiplies the amount of Lunar Gaze lightning volleys in Hard Mode. Unchanged by default.", 0.5f, 2f);
            CFGthunderLeapDurationMult = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Lunar Gaze - Leap Duration Multiplier", thunderLeapLightningMult, "Multiplies the duration of the Lunar Gaze lightning cascade in Hard Mode. Unchanged by default.", 0.5f, 2f);

            CFGthunderShockwaveEnable = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Prime Devastator - Enable Shockwave", true, "Enables the shockwave from Prime Devastator in Hard Mode.");
            // 1 to 15 waves. With the 0.1 s fallback interval (slider 0.01 to 0.5), the default
            // five waves span 0.5 s by the interval's description.
            CFGthunderShockwaveCount = RegisterConfigInt(cfg, "False Son - Artifact of Thunder", "Prime Devastator - Shockwave Count", thunderShockwaveCount, "Amount of shockwaves spawned by Prime Devastator in Hard Mode.", 1, 15);
            CFGthunderShockwaveInterval = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Prime Devastator - Shockwave Interval", thunderShockwaveInterval, "Time between Prime Devastator shockwaves in Hard Mode. Shockwave duration is equal to this multiplied by the shockwave count.", 0.01f, 0.5f);
            CFGthunderShockwaveDamage = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Prime Devastator - Shockwave Damage", thunderShockwaveDamage, "Base damage that each shockwave deals to all grounded players.", 0.1f, 15f);
            // Delay 1 to 4 s, falling back to 2.75.
            CFGthunderShockwaveDelay = RegisterConfigFloat(cfg, "False Son - Artifact of Thunder", "Prime Devastator - Delay Time", thunderShockwaveDelay, "Delay time before Prime Devastator strikes in Hard Mode. Changing this value can result in inaccurate warning VFX for the shockwave.", 1f, 4f);
            // Restart-required, with a literal false that matches thunderDevastatorOrbs' fallback.
            CFGthunderDevastatorOrbs = RegisterConfigBool(cfg, "False Son - Artifact of Thunder", "Prime Devastator - Double Orbs", false, "Doubles the number of Prime Devastator orbs spawned in Hard Mode. Off by default.", true);

            // Both Eye switches are restart-required and bound with a literal true.
            CFGeyeEnable = RegisterConfigBool(cfg, "False Son - Eye of the Storm", "Enable Item", true, "Enables the Eye of the Storm item.", true);
            CFGeyeSharing = RegisterConfigBool(cfg, "False Son - Eye of the Storm", "Item Sharing", true, "All players get a copy of the Eye of the Storm when it's collected.", true);
            // 5 to 50 base damage, falling back to 20.
            CFGeyeDamage = RegisterConfigFloat(cfg, "False Son - Eye of the Storm", "Damage Requiement", eyeDamage, "Base amount of damage required before the Eye of the Storm fires lightning. No time limit between damage instances.", 5f, 50f);
            // Integer slider 1 to 20 strikes, falling back to 3.
            CFGeyeLightningCount = RegisterConfigInt(cfg, "False Son - Eye of the Storm", "Lightning Count", eyeLightningCount, "Amount of lightning strikes fired per activation.", 1, 20);
            CFGeyeLightningDamage = RegisterConfigFloat(cfg, "False Son - Eye of the Storm", "Lightning Damage", eyeLightningDamage, "Damage coefficient of the lightning strikes.", 0.5f, 15f);
            // 0 to 3 s, falling back to 0.5.
            CFGeyeLightningDelay = RegisterConfigFloat(cfg, "False Son - Eye of the Storm", "Lightning Strike Delay", eyeLightningDelay, "Delay time before each lightning strike. Setting this too high can cause visual clutter.", 0f, 3f);
            CFGeyeLightningInterval = RegisterConfigFloat(cfg, "False Son - Eye of the Storm", "Lightning Interval", eyeLightningInterval, "Time between lightning strikes.", 0.1f, 1f);
            CFGeyeLightningRadius = RegisterConfigFloat(cfg, "False Son - Eye of the Storm", "Lightning Radius", eyeLightningRadius, "Size of each lightning strike.", 2f, 15f);
            CFGeyeLightningRange = RegisterConfigFloat(cfg, "False Son - Eye of the Storm", "Lightning Range", eyeLightningRange, "Maximum range that the lightning can strike from.", 5f, 50f);

            // Restart-required, like the regen entry below.
            CFGauriEnable = RegisterConfigBool(cfg, "Aurelionite - General Changes", "Enable Changes", true, "Enables the changes to Aurelionite.", true);
            // 0 to 0.05 per second, falling back to 0.004.
            CFGauriRegen = RegisterConfigFloat(cfg, "Aurelionite - General Changes", "Health Regeneration", auriRegen, "The HP fraction that aurelionite should regen per second.", 0f, 0.05f, false, true);

            CFGauriAdaptiveArmor = RegisterConfigBool(cfg, "Aurelionite - General Changes", "Adaptive Armor", auriAdaptiveArmor, "Gives Aurelionite Adaptive Armor during the False Son fight.");
            CFGauriFixedSpawn = RegisterConfigBool(cfg, "Aurelionite - General Changes", "Fixed Spawn", true, "Gives Aurelionite a fixed spawn location in the False Son fight.");
            CFGauriReducedStats = RegisterConfigBool(cfg, "Aurelionite - General Changes", "Reduced Stats", true, "Reduces Aurelionite's stats during the False Son fight.");

            // Four restart-required stat entries. The base health slider reaches 10000.
            CFGauriBaseHP = RegisterConfigFloat(cfg, "Aurelionite - General Changes", "Base Health", auriBaseHP, "Aurelionite's base max health.", 1f, 10000f, false, true);
            CFGauriLevelHP = RegisterConfigFloat(cfg, "Aurelionite - General Changes", "Level Health", auriLevelHP, "Aurelionite's max health per level.", 1f, 2500f, false, true);
            CFGauriBaseArmor = RegisterConfigFloat(cfg, "Aurelionite - General Changes", "Base Armor", auriBaseArmor, "Aurelionite's base armor.", 0f, 300f, false, true);
            CFGauriLevelArmor = RegisterConfigFloat(cfg, "Aurelionite - General Changes", "Level Armor", auriLevelArmor, "Aurelionite's armor per level.", 0f, 100f, false, true);

            // Stone Sword: a restart-required toggle, a delay of 0.1 to 3 s and an interval of 0
            // to 1.5 s.
            CFGauriSwordEnable = RegisterConfigBool(cfg, "Aurelionite - Stone Sword", "Enable Changes", true, "Enables the changes to Stone Sword.", true);
            CFGauriSwordDelay = RegisterConfigFloat(cfg, "Aurelionite - Stone Sword", "Sword Delay", auriSwordDelay, "Delay time before the first sword strikes from the ground.", 0.1f, 3f);
            CFGauriSwordInterval = RegisterConfigFloat(cfg, "Aurelionite - Stone Sword", "Sword Interval", auriSwordInterval, "Time between each wave of sword strikes.", 0f, 1.5f);

            // Restart-required. Per its description it replaces the utility skill.
            CFGauriCrownEnable = RegisterConfigBool(cfg, "Aurelionite - Gilded Crown", "Enable Skill", true, "Enables the Gilded Crown skill, replacing Stone Construct as Aurelionie's utility skill.", true);
            CFGauriCrownBypassArmor = RegisterConfigBool(cfg, "Aurelionite - Gilded Crown", "Bypass Armor", true, "Allows the Gilded Crown lasers to bypass armor and blocks.");
            // Both laser counts are integer sliders from 6 to 32, falling back to 18 and 12.
            CFGauriCrownLasers = RegisterConfigInt(cfg, "Aurelionite - Gilded Crown", "Laser Count", auriCrownLasers, "Number of lasers fired by the crown.", 6, 32);
            CFGauriCrownLasersFS = RegisterConfigInt(cfg, "Aurelionite - Gilded Crown", "Laser Count (False Son)", auriCrownLasersFS, "Number of lasers fired by the crown during the False Son fight.", 6, 32);
            CFGauriCrownSpinSpeed = RegisterConfigFloat(cfg, "Aurelionite - Gilded Crown", "Laser Spin Speed", auriCrownSpinSpeed, "Degrees per second that the lasers spin while closing in.", 0f, 180f);
            // 3 to 20 s, falling back to 10.
            CFGauriCrownDuration = RegisterConfigFloat(cfg, "Aurelionite - Gilded Crown", "Laser Duration", auriCrownDuration, "Duration of the lasers. The lower the duration, the faster they close in.", 3f, 20f);
            CFGauriCrownDamage = RegisterConfigFloat(cfg, "Aurelionite - Gilded Crown", "Laser Damage", auriCrownDamage, "Damage coefficient of the lasers. Once hit, you cannot take additional damage from the lasers for 1s.", 0.5f, 10f);
            // 0 to 3 s, falling back to 1.5.
            CFGauriCrownDamageDelay = RegisterConfigFloat(cfg, "Aurelionite - Gilded Crown", "Grace Period", auriCrownDamageDelay, "Amount of time that must pass before the lasers start dealing damage.", 0f, 3f);

            // Restart-required. Per its description it replaces the special skill.
            CFGauriBeamEnable = RegisterConfigBool(cfg, "Aurelionite - Luster Beam", "Enable Skill", true, "Enables the Luster Beam skill, replacing Eye Laser as Aurelionite's special skill.", true);
            // 1 to 20 per second, falling back to 8.
            CFGauriBeamFrequency = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Projectile Fire Rate", auriBeamFrequency, "Amount of projectiles Aurelionite can fire per second while charging Luster Beam.", 1f, 20f);
            CFGauriBeamProjectileDamage = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Projectile Damage", auriBeamProjectileDamage, "Damage coefficient of the Luster Beam charge projectiles.", 0.1f, 4f);
            CFGauriBeamProjectileSpeed = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Projectile Speed", auriBeamProjectileSpeed, "Projectile speed of the Luster Beam charge projectiles.", 10f, 200f);
            // Spread 0 to 30 degrees, falling back to 15. The accuracy gain below spans 0 to 10
            // per second, falling back to 2.
            CFGauriBeamProjectileSpread = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Base Projectile Accuracy", auriBeamProjectileSpread, "Base spread angle of the Luster Beam charge projectiles. The lower the value, the more accurate it will be.", 0f, 30f);
            CFGauriBeamProjectileAccuracy = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Projectile Accuracy Scaler", auriBeamProjectileAccuracy, "The amount of spread reduction the projectiles gain for every 1s of charging Luster Beam. The higher the value, the more accurate the projectiles will be over time.", 0f, 10f);
            // 1 to 5 s, falling back to 3.
            CFGauriBeamDuration = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Beam Charge Time", auriBeamDuration, "Time it takes for Luster Beam to fire.", 1f, 5f);
            CFGauriBeamDamage = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Beam Damage", auriBeamDamage, "Damage coefficient of the beam.", 0.5f, 10f);
            CFGauriBeamRadius = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Blast Radius", auriBeamRadius, "Radius of the beam explosion.", 0.5f, 15f);
            // 0 to 10000, falling back to 3500.
            CFGauriBeamForce = RegisterConfigFloat(cfg, "Aurelionite - Luster Beam", "Knockback Force", auriBeamForce, "Knockback force of the beam explosion.", 0f, 10000f);
            CFGauriBeamIgnite = RegisterConfigBool(cfg, "Aurelionite - Luster Beam", "Ignite on Hit", true, "Causes the beam to ignite on hit for 50% total damage.");

            // Restart-required enable switch for the Gilded Coast changes.
            CFGcoastEnable = RegisterConfigBool(cfg, "Aurelionite - Gilded Coast Mechanics", "Enable Changes", true, "Enables the changes to the Gilded Coast mechanics.", true);
            CFGcoastBonusChest = RegisterConfigBool(cfg, "Aurelionite - Gilded Coast Mechanics", "Bonus Chest", true, "Spawns the bonus large chest in the Gilded Coast.");
            // Spawn timer 50 to 300 s, falling back to 150. The reduction spans 0 to 60 s per
            // beacon, falling back to 20.
            CFGcoastSpawnTimer = RegisterConfigFloat(cfg, "Aurelionite - Gilded Coast Mechanics", "Spawn Timer", coastSpawnTimer, "Amount of time before Aurelionite spawns in the Gilded Coast.", 50f, 300f);
            CFGcoastSpawnReduction = RegisterConfigFloat(cfg, "Aurelionite - Gilded Coast Mechanics", "Spawn Timer Reduction per Beacon", coastSpawnReduction, "Amount of time from the spawn timer that gets skipped whenever a beacon is activated.", 0f, 60f);
            // Both armor sliders span 0 to 500, each falling back to 100.
            CFGcoastBaseArmor = RegisterConfigFloat(cfg, "Aurelionite - Gilded Coast Mechanics", "Base Beacon Armor", coastBaseArmor, "Amount of armor Aurelionite recieves while at least one beacon is active.", 0f, 500f);
            CFGcoastBeaconArmor = RegisterConfigFloat(cfg, "Aurelionite - Gilded Coast Mechanics", "Beacon Armor", coastBeaconArmor, "Amount of additional armor Aurelionite recieves for each active beacon.", 0f, 500f);
            // Integer seconds from 20 to 100, falling back to 75. The extension spans 0 to 50,
            // falling back to 15.
            CFGcoastBeaconTimer = RegisterConfigInt(cfg, "Aurelionite - Gilded Coast Mechanics", "Beacon Extinguish Timer", coastBeaconTimer, "Amount of time before beacons get extinguished after being activated. Does not apply until Aurelionite spawns.", 20, 100);
            CFGcoastBeaconExtension = RegisterConfigInt(cfg, "Aurelionite - Gilded Coast Mechanics", "Beacon Extinguish Timer Extension", coastBeaconExtension, "Amount of time each beacon timer gets extended by whenever you activate a beacon.", 0, 50);
            // 0 to 10, falling back to 1.
            CFGcoastGoldMult = RegisterConfigFloat(cfg, "Aurelionite - Gilded Coast Mechanics", "Gold Chunk Multiplier", coastGoldMult, "Multiplies the amount of gold that Aurelionite drops when damaging her by this amount.", 0f, 10f);

            // Uses RegisterConfigString, a free text field. The literal default repeats the
            // fallback string in UpdateConfigValues character for character, so edit both
            // together. Stage names are separated by commas without spaces.
            CFGhalcyonStages = RegisterConfigString(cfg, "Miscellaneous - Halcyon Shrines", "Guaranteed Spawns", "village,habitat,helminthroost,hollowsummit_wormsworms,hollowsummitnight_wormsworms", "List of stages to get a guaranteed Halcyon Shrine. Does not allow for more than one Halcyon Shrine to spawn per stage, and still uses up scene director credits. Shattered Abodes, Treeborn Colony, Helminth Hatchery, Hollow Summit, and Frozen Summit are selected by default (Hollow/Frozen Summit mod is not required). Stages are separated by commas with no spaces inbetween.");
            // 0.5 to 5, falling back to 1.15.
            CFGhalcyonChanceMult = RegisterConfigFloat(cfg, "Miscellaneous - Halcyon Shrines", "Spawn Chance Multiplier", halcyonChanceMult, "Multiplies the chance of Halcyon Shrines spawning on non-guaranteed stages.", 0.5f, 5f);
            CFGhalcyonStage5 = RegisterConfigBool(cfg, "Miscellaneous - Halcyon Shrines", "Stage 5 Meridian", true, "Causes Halcyon Shrines to take you to the Prime Meridian on stage 5.");

            // Restart-required.
            CFGmeridianReduceLightning = RegisterConfigBool(cfg, "Miscellaneous - Prime Meridian", "Reduce Lightning", true, "Reduces the amount of lightning that spawns on the Prime Meridian.", true);
            // Both multipliers span 0.1 to 1, falling back to 0.2 and 0.4.
            CFGmeridianSpawnMult = RegisterConfigFloat(cfg, "Miscellaneous - Prime Meridian", "Monster Spawn Reduction", meridianSpawnMult, "Multiplies the available Prime Merdian monster credits by this value.", 0.1f, 1f);
            CFGmeridianMoneyMult = RegisterConfigFloat(cfg, "Miscellaneous - Prime Meridian", "Gold Reduction", meridianMoneyMult, "Multiplies the amount of gold earned on the Prime Merdian by this value.", 0.1f, 1f);
            CFGmeridianGeodeSpawns = RegisterConfigBool(cfg, "Miscellaneous - Prime Meridian", "Geode Monster Spawns", true, "Causes the geodes on the meridian climb to act like combat shrines when used.");
            // Base credits 10 to 150, falling back to 50. Scaling credits span 0 to 150, falling
            // back to 20.
            CFGmeridianGeodeCredits = RegisterConfigFloat(cfg, "Miscellaneous - Prime Meridian", "Geode Base Credits", meridianGeodeCredits, "Base amount of monster credits given to the director when activating a geode.", 10f, 150f);
            CFGmeridianGeodeScaling = RegisterConfigFloat(cfg, "Miscellaneous - Prime Meridian", "Geode Scaling Credits", meridianGeodeScaling, "Additional monster credits given to the director for each previously activated geode.", 0f, 150f);

            // Restart-required.
            CFGvoidGeodes = RegisterConfigBool(cfg, "Miscellaneous - Void Fields", "Enable Void Fields Mini-Geodes", true, "Enables the mini-geodes to spawn after clearing void fields, allowing you to enter the path of the colossus.", true);
            // The slider already stops at 9, and UpdateConfigValues also caps stored values at 9.
            CFGvoidGeodeCount = RegisterConfigInt(cfg, "Miscellaneous - Void Fields", "Void Fields Geode Count", voidGeodeCount, "The amount of spawned geodes that need to be destroyed to open the green portal in void fields. Setting this to 0 will open the green portal automatically after clearing void fields.", 0, 9);
            // Restart-required light sliders: intensity 0 to 10, falling back to 2, and range 0 to
            // 50, falling back to 15.
            CFGvoidLightIntensity = RegisterConfigFloat(cfg, "Miscellaneous - Void Fields", "Geode Light Intensity", voidLightIntensity, "Intensity of the light emission from the void fields geodes. Set this to a higher value to make them easier to spot.", 0f, 10f, false, true);
            CFGvoidLightRange = RegisterConfigFloat(cfg, "Miscellaneous - Void Fields", "Geode Light Range", voidLightRange, "Range of the light emission from the void fields geodes. Set this to a higher value to make them easier to spot.", 0f, 50f, false, true);
            // Every entry is bound now, so the fields take the file values when the switch is on.
            UpdateConfigValues();
        }

        /// <summary>
        /// Recomputes every effective field from one decision, configsEnabled, using the pattern
        /// 'switch on ? entry value : hard-coded fallback'. SetupConfig calls it with SetValues
        /// true before binding and without it afterwards, and every entry's change handler calls it
        /// too. With the switch on, most entries are read without a null check, so it must not run
        /// with configsEnabled true before all entries are bound.
        /// </summary>
        public static void UpdateConfigValues(bool SetValues = false)
        {
            // Stays false on the SetValues path, which keeps the entries unread before they exist.
            bool configsEnabled = false;
            // The SetValues path also skips laserLightAutoDisable, which keeps its previous value
            // until the next call; unset static floats start at 0.
            if (!SetValues)
            {
                // A null entry counts as off, so a call made before binding still yields the
                // defaults.
                configsEnabled = enableConfigs != null && enableConfigs.Value;
                // Read even with the switch off, so the FPS threshold always follows the stored
                // setting.
                laserLightAutoDisable = CFGlaserLightAutoDisable != null ? CFGlaserLightAutoDisable.Value : 10f;                
            }

            // Each line from here picks the entry or the fallback. The fallbacks double as stored
            // defaults, because SetupConfig binds the entries after the first call has written
            // them into these fields.
            scalingMult = configsEnabled ? CFGscalingMult.Value : 1.2f;
            bonusItemEnable = configsEnabled ? CFGbonusItemEnable.Value : false;
            adaptiveArmorEnable = configsEnabled ? CFGadaptiveArmorEnable.Value : true;
            damageCapEnable = configsEnabled ? CFGdamageCapEnable.Value : true;
            freezeImmunityEnable = configsEnabled ? CFGfreezeImmunityEnable.Value : true;
            // Constant; no entry is consulted.
            freezeDamage = 1.5f;

            lunarRuinEnable = configsEnabled ? CFGlunarRuinEnable.Value : true;
            lunarRuinCap = configsEnabled ? CFGlunarRuinCap.Value : 1.5f;
            eclipseCooldownMult = configsEnabled ? CFGeclipseMult.Value : 0.75f;

            // Example: with the switch off, fsBaseHP2 is 1100 whatever the stored setting holds.
            fsBaseHP1 = configsEnabled ? CFGfsBaseHP1.Value : 1000f;
            fsLevelHP1 = configsEnabled ? CFGfsLevelHP1.Value : 300f;
            fsBaseHP2 = configsEnabled ? CFGfsBaseHP2.Value : 1100f;
            fsLevelHP2 = configsEnabled ? CFGfsLevelHP2.Value : 330f;
            fsBaseHP3 = configsEnabled ? CFGfsBaseHP3.Value : 1200f;
            fsLevelHP3 = configsEnabled ? CFGfsLevelHP3.Value : 360f;
            fsBaseArmor = configsEnabled ? CFGfsBaseArmor.Value : 25f;
            fsLevelArmor = configsEnabled ? CFGfsLevelArmor.Value : 0f;

            lightningRadiusMult = configsEnabled ? CFGlightningRadiusMult.Value : 0.9f;
            baseLightningDelay = configsEnabled ? CFGbaseLightningDelay.Value : 1.2f;
            lightningDamage = configsEnabled ? CFGlightningDamage.Value : 0.125f;
            lightningDelayScaling = configsEnabled ? CFGlightningDelayScaling.Value : true;
            lightningDamageScaling = configsEnabled ? CFGlightningDamageScaling.Value : true;
            lightningWarningFX = configsEnabled ? CFGlightningWarningFX.Value : true;
            lightningShakeDisable = configsEnabled ? CFGlightningShakeDisable.Value : true;

            pulseEnable = configsEnabled ? CFGpulseEnable.Value : true;
            pulseDetection = configsEnabled ? CFGpulseDetection.Value : 22f;
            pulseTimer = configsEnabled ? CFGpulseTimer.Value : 5f;
            pulseDelay = configsEnabled ? CFGpulseDelay.Value : 3f;
            pulseCooldown = configsEnabled ? CFGpulseCooldown.Value : 3f;
            pulseDamage = configsEnabled ? CFGpulseDamage.Value : 0.75f;
            pulseForce = configsEnabled ? CFGpulseForce.Value : 10000f;
            pulseRadius = configsEnabled ? CFGpulseRadius.Value : 17.5f;

            geodeEnable = configsEnabled ? CFGgeodeEnable.Value : true;
            geodeBuffs = configsEnabled ? CFGgeodeBuffs.Value : true;
            geodeSpeedMult = configsEnabled ? CFGgeodeSpeedMult.Value : 0.5f;
            geodeSpeedDuration = configsEnabled ? CFGgeodeSpeedDuration.Value : 5f;
            geodeRegenAmount = configsEnabled ? CFGgeodeRegenAmount.Value : 0.05f;
            geodeRegenDuration = configsEnabled ? CFGgeodeRegenDuration.Value : 2f;
            halcLaser = configsEnabled ? CFGhalcLaser.Value : true;
            halcHP = configsEnabled ? CFGhalcHP.Value : 10;
            halcDamage = configsEnabled ? CFGhalcDamage.Value : 0;

            slamEnable = configsEnabled ? CFGslamEnable.Value : true;
            slamCooldown = configsEnabled ? CFGslamCooldown.Value : 5.5f;
            slamEclipse = configsEnabled ? CFGslamEclipse.Value : true;
            slamStocks = configsEnabled ? CFGslamStocks.Value : 1;
            slamWindup1 = configsEnabled ? CFGslamWindup1.Value : 1.2f;
            slamWindup2 = configsEnabled ? CFGslamWindup2.Value : 1.8f;
            slamDelayMult = configsEnabled ? CFGslamDelayMult.Value : 1.5f;
            slamAbilityDelay = configsEnabled ? CFGslamAbilityDelay.Value : 2f;
            slamFissures = configsEnabled ? CFGslamFissures.Value : 3;
            slamAimSpeed = configsEnabled ? CFGslamAimSpeed.Value : 30f;

            dashEnable = configsEnabled ? CFGdashEnable.Value : true;
            dashCooldown = configsEnabled ? CFGdashCooldown.Value : 7f;
            dashEclipse = configsEnabled ? CFGdashEclipse.Value : true;
            dashWindup = configsEnabled ? CFGdashWindup.Value : 0.6f;
            dashLightningDelay = configsEnabled ? CFGdashLightningDelay.Value : 0.4f;
            dashArmor = configsEnabled ? CFGdashArmor.Value : true;
            dashSlamDelay = configsEnabled ? CFGdashSlamDelay.Value : 0.5f;

            // One of two reads with a null guard. With a null entry the field falls back to true
            // even when the switch is on.
            offeringEnable = configsEnabled && CFGofferingEnable != null ? CFGofferingEnable.Value : true;
            offeringCooldown = configsEnabled ? CFGofferingCooldown.Value : 6f;
            offeringEclipse = configsEnabled ? CFGofferingEclipse.Value : true;
            offeringStakeEnable = configsEnabled ? CFGofferingStakeEnable.Value : true;
            offeringProjectiles = configsEnabled ? CFGofferingProjectiles.Value : true;
            offeringSpikeSpeed = configsEnabled ? CFGofferingSpikeSpeed.Value : 30f;
            offeringStakeSpeed = configsEnabled ? CFGofferingStakeSpeed.Value : 45f;
            offeringAimSpeed = configsEnabled ? CFGofferingAimSpeed.Value : 10f;

            rainEnable = configsEnabled ? CFGrainEnable.Value : true;
            rainCooldown = configsEnabled ? CFGrainCooldown.Value : 20f;
            rainEclipse = configsEnabled ? CFGrainEclipse.Value : true;
            rainWindup = configsEnabled ? CFGrainWindup.Value : 8f;
            crystalCount = configsEnabled ? CFGcrystalCount.Value : 10;
            crystalDuration = configsEnabled ? CFGcrystalDuration.Value : 120f;
            crystalAutoDetonate = configsEnabled ? CFGcrystalAutoDetonate.Value : true;
            crystalDamage = configsEnabled ? CFGcrystalDamage.Value : 1.4f;
            crystalTimer = configsEnabled ? CFGcrystalTimer.Value : 2.5f;
            crystalFalloff = configsEnabled ? CFGcrystalFalloff.Value : true;
            crystalFissures = configsEnabled ? CFGcrystalFissures.Value : 1;
            crystalOverchargeDamage = configsEnabled ? CFGcrystalOverchargeDamage.Value : 1.25f;
            crystalOverchargeRadius = configsEnabled ? CFGcrystalOverchargeRadius.Value : 1.5f;
            crystalOverchargeLight = configsEnabled ? CFGcrystalOverchargeLight.Value : true;

            laserCooldown = configsEnabled ? CFGlaserCooldown.Value : 35f;
            laserEclipse = configsEnabled ? CFGlaserEclipse.Value : true;

            leapEnable = configsEnabled ? CFGleapEnable.Value : true;
            leapDelay = configsEnabled ? CFGleapDelay.Value : 1.5f;
            leapFrequency = configsEnabled ? CFGleapFrequency.Value : 1f;
            leapDuration = configsEnabled ? CFGleapDuration.Value : 2.5f;
            leapMin = configsEnabled ? CFGleapMin.Value : 4;
            leapMax = configsEnabled ? CFGleapMax.Value : 5;
            leapPlusMult = configsEnabled ? CFGleapPlusMult.Value : 0.7f;

            laserEnable = configsEnabled ? CFGlaserEnable.Value : true;
            // Null-guarded like offeringEnable, so a null entry yields true.
            laserLightEnable = configsEnabled && CFGlaserLightEnable != null ? CFGlaserLightEnable.Value : true;
            laserDuration = configsEnabled ? CFGlaserDuration.Value : 13f;
            laserDamage = configsEnabled ? CFGlaserDamage.Value : 3.25f;
            laserTickRate = configsEnabled ? CFGlaserTickRate.Value : 0.25f;
            laserDecayRate = configsEnabled ? CFGlaserDecayRate.Value : 0.2f;
            laserLightIntensity = configsEnabled ? CFGlaserLightIntensity.Value : 12f;

            devastatorCooldown = configsEnabled ? CFGdevastatorCooldown.Value : 45f;
            devastatorEclipse = configsEnabled ? CFGdevastatorEclipse.Value : true;

            devastatorOrbEnable = configsEnabled ? CFGdevastatorOrbEnable.Value : true;
            devastatorOrbSpeed = configsEnabled ? CFGdevastatorOrbSpeed.Value : 4f;
            devastatorOrbDuration = configsEnabled ? CFGdevastatorOrbDuration.Value : 12f;
            devastatorOrbDamage = configsEnabled ? CFGdevastatorOrbDamage.Value : 1.5f;
            devastatorOrbCount = configsEnabled ? CFGdevastatorOrbCount.Value : 6;

            devastatorDebuffEnable = configsEnabled ? CFGdevastatorDebuffEnable.Value : true;
            devastatorDebuffInterval = configsEnabled ? CFGdevastatorDebuffInterval.Value : 1f;
            devastatorDebuffFSMult = configsEnabled ? CFGdevastatorDebuffFSMult.Value : 0.25f;
            devastatorDebuffHalcMult = configsEnabled ? CFGdevastatorDebuffHalcMult.Value : 2f;
            devastatorDebuffVFX = configsEnabled ? CFGdevastatorDebuffVFX.Value : true;

            artifactEnable = configsEnabled ? CFGartifactEnable.Value : true;
            forceHardMode = configsEnabled ? CFGforceHardMode.Value : false;
            forceEclipse = configsEnabled ? CFGforceEclipse.Value : false;

            thunderBonusItems = configsEnabled ? CFGthunderBonusItems.Value : true;
            thunderHPBoost = configsEnabled ? CFGthunderHPBoost.Value : 5;

            thunderLightningDelayMult = configsEnabled ? CFGthunderLightningDelayMult.Value : 1f;
            thunderPassiveLightning1 = configsEnabled ? CFGthunderPassiveLightning1.Value : true;
            thunderPassiveLightning2 = configsEnabled ? CFGthunderPassiveLightning2.Value : false;
            thunderPassiveLightning3 = configsEnabled ? CFGthunderPassiveLightning3.Value : false;
            thunderLightningLine2 = configsEnabled ? CFGthunderLightningLine2.Value : true;
            thunderLightningLine3 = configsEnabled ? CFGthunderLightningLine3.Value : true;
            thunderLightningLineInterval = configsEnabled ? CFGthunderLightningLineInterval.Value : 10f;
            thunderLightningLineDelayMult = configsEnabled ? CFGthunderLightningLineDelayMult.Value : 2f;

            thunderPulseFissures = configsEnabled ? CFGthunderPulseFissures.Value : 6;

            thunderGeodeBarrier = configsEnabled ? CFGthunderGeodeBarrier.Value : 0.25f;
            thunderGeodeHeal = configsEnabled ? CFGthunderGeodeHeal.Value : 0f;
            thunderGeodeElite = configsEnabled ? CFGthunderGeodeElite.Value : true;
            thunderGeodeArmor = configsEnabled ? CFGthunderGeodeArmor.Value : false;
            thunderGeodeHP = configsEnabled ? CFGthunderGeodeHP.Value : 20;
            thunderGeodeGolems = configsEnabled ? CFGthunderGeodeGolems.Value : true;
            thunderGeodeGolemHP = configsEnabled ? CFGthunderGeodeGolemHP.Value : 5;

            thunderSlamPatterns = configsEnabled ? CFGthunderSlamPatterns.Value : true;
            thunderSlamScatters = configsEnabled ? CFGthunderSlamScatters.Value : 8;
            thunderSlamScatterDelay = configsEnabled ? CFGthunderSlamScatterDelay.Value : 0.8f;
            thunderSlamWindupMult = configsEnabled ? CFGthunderSlamWindupMult.Value : 1f;
            thunderSlamFissures = configsEnabled ? CFGthunderSlamFissures.Value : 5;

            thunderDashParry = configsEnabled ? CFGthunderDashParry.Value : true;
            thunderDashParryDuration = configsEnabled ? CFGthunderDashParryDuration.Value : 0.4f;
            thunderDashParryAll = configsEnabled ? CFGthunderDashParryAll.Value : false;
            thunderDashWindup = configsEnabled ? CFGthunderDashWindup.Value : 0.3f;
            thunderDashEnable = configsEnabled ? CFGthunderDashEnable.Value : true;
            thunderDashCooldown = configsEnabled ? CFGthunderDashCooldown.Value : 6f;

            thunderOfferingSpeedMult = configsEnabled ? CFGthunderOfferingSpeedMult.Value : 1.1f;
            thunderOfferingProjectiles = configsEnabled ? CFGthunderOfferingProjectiles.Value : false;
            thunderOfferingStakes = configsEnabled ? CFGthunderOfferingStakes.Value : true;

            thunderCrystalCount = configsEnabled ? CFGthunderCrystalCount.Value : 12;
            thunderCrystalShards = configsEnabled ? CFGthunderCrystalShards.Value : 10;
            thunderCrystalFissures = configsEnabled ? CFGthunderCrystalFissures.Value : 1;

            thunderLeapLightningPatterns = configsEnabled ? CFGthunderLeapLightningPatterns.Value : true;
            thunderLeapLightningMult = configsEnabled ? CFGthunderLeapLightningMult.Value : 1f;
            thunderLeapDurationMult = configsEnabled ? CFGthunderLeapDurationMult.Value : 1f;
            thunderLaserDuration = configsEnabled ? CFGthunderLaserDuration.Value : 16f;

            thunderDevastatorOrbs = configsEnabled ? CFGthunderDevastatorOrbs.Value : false;
            thunderShockwaveEnable = configsEnabled ? CFGthunderShockwaveEnable.Value : true;
            thunderShockwaveDelay = configsEnabled ? CFGthunderShockwaveDelay.Value : 2.75f;
            thunderShockwaveDamage = configsEnabled ? CFGthunderShockwaveDamage.Value : 2.5f;
            thunderShockwaveInterval = configsEnabled ? CFGthunderShockwaveInterval.Value : 0.1f;
            thunderShockwaveCount = configsEnabled ? CFGthunderShockwaveCount.Value : 5;

            eyeEnable = configsEnabled ? CFGeyeEnable.Value : true;
            eyeSharing = configsEnabled ? CFGeyeSharing.Value : true;
            eyeDamage = configsEnabled ? CFGeyeDamage.Value : 20f;
            eyeLightningCount = configsEnabled ? CFGeyeLightningCount.Value : 3;
            eyeLightningDamage = configsEnabled ? CFGeyeLightningDamage.Value : 5f;
            eyeLightningDelay = configsEnabled ? CFGeyeLightningDelay.Value : 0.5f;
            eyeLightningInterval = configsEnabled ? CFGeyeLightningInterval.Value : 0.25f;
            eyeLightningRadius = configsEnabled ? CFGeyeLightningRadius.Value : 6f;
            eyeLightningRange = configsEnabled ? CFGeyeLightningRange.Value : 15f;

            auriEnable = configsEnabled ? CFGauriEnable.Value : true;
            auriRegen = configsEnabled ? CFGauriRegen.Value : 0.004f;

            auriAdaptiveArmor = configsEnabled ? CFGauriAdaptiveArmor.Value : true;
            auriFixedSpawn = configsEnabled ? CFGauriFixedSpawn.Value : true;
            auriReducedStats = configsEnabled ? CFGauriReducedStats.Value : true;
            // Constants set on every call, regardless of the switch.
            auriDamageMultFS = 0.75f;
            auriSpeedMultFS = 0.5f;

            auriBaseHP = configsEnabled ? CFGauriBaseHP.Value : 2200f;
            auriLevelHP = configsEnabled ? CFGauriLevelHP.Value : 900f;
            auriBaseArmor = configsEnabled ? CFGauriBaseArmor.Value : 20f;
            auriLevelArmor = configsEnabled ? CFGauriLevelArmor.Value : 0f;

            auriSwordEnable = configsEnabled ? CFGauriSwordEnable.Value : true;
            auriSwordDelay = configsEnabled ? CFGauriSwordDelay.Value : 1.2f;
            auriSwordInterval = configsEnabled ? CFGauriSwordInterval.Value : 0.3f;

            auriCrownEnable = configsEnabled ? CFGauriCrownEnable.Value : true;
            auriCrownLasers = configsEnabled ? CFGauriCrownLasers.Value : 18;          
            auriCrownLasersFS = configsEnabled ? CFGauriCrownLasersFS.Value : 12;
            auriCrownSpinSpeed = configsEnabled ? CFGauriCrownSpinSpeed.Value : 50f;
            auriCrownDuration = configsEnabled ? CFGauriCrownDuration.Value : 10f;
            auriCrownDamage = configsEnabled ? CFGauriCrownDamage.Value : 3f;
            auriCrownDamageDelay = configsEnabled ? CFGauriCrownDamageDelay.Value : 1.5f;
            auriCrownBypassArmor = configsEnabled ? CFGauriCrownBypassArmor.Value : true;

            auriBeamEnable = configsEnabled ? CFGauriBeamEnable.Value : true;
            auriBeamFrequency = configsEnabled ? CFGauriBeamFrequency.Value : 8f;
            auriBeamProjectileDamage = configsEnabled ? CFGauriBeamProjectileDamage.Value : 1f;
            auriBeamProjectileSpeed = configsEnabled ? CFGauriBeamProjectileSpeed.Value : 100f;
            auriBeamProjectileSpread = configsEnabled ? CFGauriBeamProjectileSpread.Value : 15f;
            auriBeamProjectileAccuracy = configsEnabled ? CFGauriBeamProjectileAccuracy.Value : 2f;
            auriBeamDuration = configsEnabled ? CFGauriBeamDuration.Value : 3f;
            auriBeamDamage = configsEnabled ? CFGauriBeamDamage.Value : 1.75f;
            auriBeamRadius = configsEnabled ? CFGauriBeamRadius.Value : 3f;
            auriBeamForce = configsEnabled ? CFGauriBeamForce.Value : 3500f;
            auriBeamIgnite = configsEnabled ? CFGauriBeamIgnite.Value : true;

            coastEnable = configsEnabled ? CFGcoastEnable.Value : true;
            coastSpawnTimer = configsEnabled ? CFGcoastSpawnTimer.Value : 150f;
            coastSpawnReduction = configsEnabled ? CFGcoastSpawnReduction.Value : 20f;
            coastBaseArmor = configsEnabled ? CFGcoastBaseArmor.Value : 100f;
            coastBeaconArmor = configsEnabled ? CFGcoastBeaconArmor.Value : 100f;
            coastBeaconTimer = configsEnabled ? CFGcoastBeaconTimer.Value : 75;
            coastBeaconExtension = configsEnabled ? CFGcoastBeaconExtension.Value : 15;
            coastGoldMult = configsEnabled ? CFGcoastGoldMult.Value : 1f;
            coastBonusChest = configsEnabled ? CFGcoastBonusChest.Value : true;

            // This literal must match the default passed when CFGhalcyonStages is bound, or the
            // menu's default and the switch-off value will differ.
            halcyonStages = configsEnabled ? CFGhalcyonStages.Value : "village,habitat,helminthroost,hollowsummit_wormsworms,hollowsummitnight_wormsworms";
            halcyonStage5 = configsEnabled ? CFGhalcyonStage5.Value : true;
            halcyonChanceMult = configsEnabled ? CFGhalcyonChanceMult.Value : 1.15f;

            meridianReduceLightning = configsEnabled ? CFGmeridianReduceLightning.Value : true;
            meridianSpawnMult = configsEnabled ? CFGmeridianSpawnMult.Value : 0.2f;
            meridianMoneyMult = configsEnabled ? CFGmeridianMoneyMult.Value : 0.4f;
            meridianGeodeSpawns = configsEnabled ? CFGmeridianGeodeSpawns.Value : true;
            meridianGeodeCredits = configsEnabled ? CFGmeridianGeodeCredits.Value : 50f;
            meridianGeodeScaling = configsEnabled ? CFGmeridianGeodeScaling.Value : 20f;

            voidGeodes = configsEnabled ? CFGvoidGeodes.Value : true;
            voidGeodeCount = configsEnabled ? CFGvoidGeodeCount.Value : 3;
            // Caps the count at 9 whichever branch supplied it, so a stored 12 becomes 9. Values
            // of 9 or less pass through unchanged.
            if (voidGeodeCount > 9) voidGeodeCount = 9;
            voidLightIntensity = configsEnabled ? CFGvoidLightIntensity.Value : 2f;
            voidLightRange = configsEnabled ? CFGvoidLightRange.Value : 15f;
        }

        /// <summary>
        /// Binds a bool entry, adds a checkbox that CheckDisabled greys out, and hooks the entry so
        /// that any change recomputes all fields. The restart flag is passed to the menu, and the
        /// change handler is attached either way.
        /// </summary>
        public static ConfigEntry<bool> RegisterConfigBool(ConfigFile cfg, string section, string key, bool defaultValue, string description, bool restart = false)
        {
            ConfigEntry<bool> entry = cfg.Bind(section, key, defaultValue, description);
            // checkIfDisabled receives CheckDisabled as a delegate, so the greyed-out state
            // follows the master switch's current value rather than its value at registration.
            ModSettingsManager.AddOption(new CheckBoxOption(entry, new CheckBoxConfig { restartRequired = restart, checkIfDisabled = CheckDisabled }));
            // Every entry gets its own handler that re-runs the full UpdateConfigValues, so one
            // change costs a full pass over all fields.
            entry.SettingChanged += (entry, args) => { UpdateConfigValues(); };
            return entry;
        }

        /// <summary>
        /// Float variant. minValue and maxValue feed only the slider; Bind gets no range.
        /// </summary>
        public static ConfigEntry<float> RegisterConfigFloat(ConfigFile cfg, string section, string key, float defaultValue, string description, float minValue, float maxValue, bool percent = false, bool restart = false)
        {
            ConfigEntry<float> entry = cfg.Bind(section, key, defaultValue, description);
            // With percent set, the format '{0:0}%' shows a whole number followed by a literal
            // percent sign, so 12.6 appears as '13%'. The stored value is not scaled.
            ModSettingsManager.AddOption(new SliderOption(entry, new SliderConfig { min = minValue, max = maxValue, restartRequired = restart, checkIfDisabled = CheckDisabled, FormatString = percent ? "{0:0}%" : "{0}" }));
            entry.SettingChanged += (entry, args) => { UpdateConfigValues(); };
            return entry;
        }

        /// <summary>
        /// Integer variant with an integer slider. It has no percent option, so its last argument
        /// is the restart flag.
        /// </summary>
        public static ConfigEntry<int> RegisterConfigInt(ConfigFile cfg, string section, string key, int defaultValue, string description, int minValue, int maxValue, bool restart = false)
        {
            ConfigEntry<int> entry = cfg.Bind(section, key, defaultValue, description);
            ModSettingsManager.AddOption(new IntSliderOption(entry, new IntSliderConfig { min = minValue, max = maxValue, restartRequired = restart, checkIfDisabled = CheckDisabled }));
            entry.SettingChanged += (entry, args) => { UpdateConfigValues(); };
            return entry;
        }

        /// <summary>
        /// String variant with a text field. No range or format is applied to the text.
        /// </summary>
        public static ConfigEntry<string> RegisterConfigString(ConfigFile cfg, string section, string key, string defaultValue, string description, bool restart = false)
        {
            ConfigEntry<string> entry = cfg.Bind(section, key, defaultValue, description);
            ModSettingsManager.AddOption(new StringInputFieldOption(entry, new InputFieldConfig { restartRequired = restart, checkIfDisabled = CheckDisabled }));
            entry.SettingChanged += (entry, args) => { UpdateConfigValues(); };
            return entry;
        }

        /// <summary>
        /// Returns true, meaning greyed out, while the master switch is off or not yet bound. Once
        /// the switch is on, every helper-registered option becomes editable.
        /// </summary>
        public static bool CheckDisabled()
        {
            // Null until SetupConfig binds the master switch.
            if (enableConfigs != null)
            {
                return !enableConfigs.Value;
            }
            return true;
        }

        public static ConfigEntry<bool> knightEnable { get; set; }
        /// <summary>
        /// Master switch entry. It is null until SetupConfig binds it, and both CheckDisabled and
        /// UpdateConfigValues allow for that.
        /// </summary>
        public static ConfigEntry<bool> enableConfigs { get; set; }
        /// <summary>
        /// Bound entries that SetupConfig assigns. Their Value is the stored setting even while the
        /// master switch is off, so effective values come from the plain fields above.
        /// </summary>
        public static ConfigEntry<float> CFGscalingMult { get; set; }
        public static ConfigEntry<bool> CFGbonusItemEnable { get; set; }
        public static ConfigEntry<bool> CFGadaptiveArmorEnable { get; set; }
        public static ConfigEntry<bool> CFGdamageCapEnable { get; set; }
        public static ConfigEntry<bool> CFGfreezeImmunityEnable { get; set; }
        public static ConfigEntry<float> CFGfreezeDamage { get; set; }
        public static ConfigEntry<bool> CFGlunarRuinEnable { get; set; }
        public static ConfigEntry<float> CFGlunarRuinCap { get; set; }
        public static ConfigEntry<float> CFGeclipseMult { get; set; }
        public static ConfigEntry<float> CFGfsBaseHP1 { get; set; }
        public static ConfigEntry<float> CFGfsLevelHP1 { get; set; }
        public static ConfigEntry<float> CFGfsBaseHP2 { get; set; }
        public static ConfigEntry<float> CFGfsLevelHP2 { get; set; }
        public static ConfigEntry<float> CFGfsBaseHP3 { get; set; }
        public static ConfigEntry<float> CFGfsLevelHP3 { get; set; }
        public static ConfigEntry<float> CFGfsBaseArmor { get; set; }
        public static ConfigEntry<float> CFGfsLevelArmor { get; set; }
        public static ConfigEntry<float> CFGlightningRadiusMult { get; set; }
        public static ConfigEntry<float> CFGbaseLightningDelay { get; set; }
        public static ConfigEntry<float> CFGlightningDamage { get; set; }
        public static ConfigEntry<bool> CFGlightningDelayScaling { get; set; }
        public static ConfigEntry<bool> CFGlightningDamageScaling { get; set; }
        public static ConfigEntry<bool> CFGlightningWarningFX { get; set; }
        public static ConfigEntry<bool> CFGlightningShakeDisable { get; set; }
        public static ConfigEntry<bool> CFGpulseEnable { get; set; }
        public static ConfigEntry<float> CFGpulseDetection { get; set; }
        public static ConfigEntry<float> CFGpulseTimer { get; set; }
        public static ConfigEntry<float> CFGpulseDelay { get; set; }
        public static ConfigEntry<float> CFGpulseCooldown { get; set; }
        public static ConfigEntry<float> CFGpulseDamage { get; set; }
        public static ConfigEntry<float> CFGpulseForce { get; set; }
        public static ConfigEntry<float> CFGpulseRadius { get; set; }
        public static ConfigEntry<bool> CFGgeodeEnable { get; set; }
        public static ConfigEntry<bool> CFGgeodeBuffs { get; set; }
        public static ConfigEntry<float> CFGgeodeSpeedMult { get; set; }
        public static ConfigEntry<float> CFGgeodeSpeedDuration { get; set; }
        public static ConfigEntry<float> CFGgeodeRegenAmount { get; set; }
        public static ConfigEntry<float> CFGgeodeRegenDuration { get; set; }
        public static ConfigEntry<bool> CFGhalcLaser { get; set; }
        public static ConfigEntry<int> CFGhalcHP { get; set; }
        public static ConfigEntry<int> CFGhalcDamage { get; set; }
        public static ConfigEntry<bool> CFGslamEnable { get; set; }
        /// <summary>
        /// Skill cooldowns in seconds. The Eclipse switch next to each one decides whether
        /// eclipseCooldownMult applies to that skill.
        /// </summary>
        public static ConfigEntry<float> CFGslamCooldown { get; set; }
        public static ConfigEntry<bool> CFGslamEclipse { get; set; }
        public static ConfigEntry<int> CFGslamStocks { get; set; }
        public static ConfigEntry<float> CFGslamWindup1 { get; set; }
        public static ConfigEntry<float> CFGslamWindup2 { get; set; }
        public static ConfigEntry<float> CFGslamDelayMult { get; set; }
        public static ConfigEntry<float> CFGslamAbilityDelay { get; set; }
        public static ConfigEntry<float> CFGslamAimSpeed { get; set; }
        public static ConfigEntry<int> CFGslamFissures { get; set; }
        public static ConfigEntry<bool> CFGdashEnable { get; set; }
        public static ConfigEntry<float> CFGdashCooldown { get; set; }
        public static ConfigEntry<bool> CFGdashEclipse { get; set; }
        public static ConfigEntry<float> CFGdashWindup { get; set; }
        public static ConfigEntry<float> CFGdashLightningDelay { get; set; }
        public static ConfigEntry<bool> CFGdashArmor { get; set; }
        public static ConfigEntry<float> CFGdashSlamDelay { get; set; }
        public static ConfigEntry<bool> CFGofferingEnable { get; set; }
        public static ConfigEntry<float> CFGofferingCooldown { get; set; }
        public static ConfigEntry<bool> CFGofferingEclipse { get; set; }
        public static ConfigEntry<bool> CFGofferingStakeEnable { get; set; }
        public static ConfigEntry<bool> CFGofferingProjectiles { get; set; }
        public static ConfigEntry<float> CFGofferingSpikeSpeed { get; set; }
        public static ConfigEntry<float> CFGofferingStakeSpeed { get; set; }
        public static ConfigEntry<float> CFGofferingAimSpeed { get; set; }
        public static ConfigEntry<bool> CFGrainEnable { get; set; }
        public static ConfigEntry<float> CFGrainCooldown { get; set; }
        public static ConfigEntry<bool> CFGrainEclipse { get; set; }
        public static ConfigEntry<float> CFGrainWindup { get; set; }
        public static ConfigEntry<int> CFGcrystalCount { get; set; }
        public static ConfigEntry<float> CFGcrystalDuration { get; set; }
        public static ConfigEntry<bool> CFGcrystalAutoDetonate { get; set; }
        public static ConfigEntry<float> CFGcrystalTimer { get; set; }
        public static ConfigEntry<float> CFGcrystalDamage { get; set; }
        public static ConfigEntry<bool> CFGcrystalFalloff { get; set; }
        public static ConfigEntry<int> CFGcrystalFissures { get; set; }
        public static ConfigEntry<float> CFGcrystalOverchargeRadius { get; set; }
        public static ConfigEntry<float> CFGcrystalOverchargeDamage { get; set; }
        public static ConfigEntry<bool> CFGcrystalOverchargeLight { get; set; }
        public static ConfigEntry<float> CFGlaserCooldown { get; set; }
        public static ConfigEntry<bool> CFGlaserEclipse { get; set; }
        public static ConfigEntry<bool> CFGleapEnable { get; set; }
        public static ConfigEntry<float> CFGleapDelay { get; set; }
        public static ConfigEntry<float> CFGleapFrequency { get; set; }
        public static ConfigEntry<float> CFGleapDuration { get; set; }
        public static ConfigEntry<int> CFGleapMin { get; set; }
        public static ConfigEntry<int> CFGleapMax { get; set; }
        public static ConfigEntry<float> CFGleapPlusMult { get; set; }
        public static ConfigEntry<bool> CFGlaserEnable { get; set; }
        public static ConfigEntry<float> CFGlaserDuration { get; set; }
        public static ConfigEntry<float> CFGlaserDamage { get; set; }
        public static ConfigEntry<float> CFGlaserTickRate { get; set; }
        public static ConfigEntry<float> CFGlaserDecayRate { get; set; }
        public static ConfigEntry<bool> CFGlaserLightEnable { get; set; }
        public static ConfigEntry<float> CFGlaserLightIntensity { get; set; }
        /// <summary>
        /// Besides the master switch, this is the one entry that UpdateConfigValues reads whatever
        /// the switch says.
        /// </summary>
        public static ConfigEntry<float> CFGlaserLightAutoDisable { get; set; }
        public static ConfigEntry<float> CFGdevastatorCooldown { get; set; }
        public static ConfigEntry<bool> CFGdevastatorEclipse { get; set; }
        public static ConfigEntry<bool> CFGdevastatorOrbEnable { get; set; }
        public static ConfigEntry<float> CFGdevastatorOrbSpeed { get; set; }
        public static ConfigEntry<float> CFGdevastatorOrbDuration { get; set; }
        public static ConfigEntry<float> CFGdevastatorOrbDamage { get; set; }
        public static ConfigEntry<int> CFGdevastatorOrbCount { get; set; }
        public static ConfigEntry<bool> CFGdevastatorDebuffEnable { get; set; }
        public static ConfigEntry<float> CFGdevastatorDebuffInterval { get; set; }
        public static ConfigEntry<float> CFGdevastatorDebuffFSMult { get; set; }
        public static ConfigEntry<float> CFGdevastatorDebuffHalcMult { get; set; }
        public static ConfigEntry<bool> CFGdevastatorDebuffVFX { get; set; }
        public static ConfigEntry<bool> CFGartifactEnable { get; set; }
        public static ConfigEntry<bool> CFGforceHardMode { get; set; }
        public static ConfigEntry<bool> CFGforceEclipse { get; set; }
        /// <summary>
        /// Hard Mode entries. Their fields fall back to the hard-coded Hard Mode values while the
        /// master switch is off.
        /// </summary>
        public static ConfigEntry<bool> CFGthunderBonusItems { get; set; }
        public static ConfigEntry<int> CFGthunderHPBoost { get; set; }
        public static ConfigEntry<int> CFGthunderSlowImmunity { get; set; }
        public static ConfigEntry<float> CFGthunderLightningDelayMult { get; set; }
        public static ConfigEntry<bool> CFGthunderPassiveLightning1 { get; set; }
        public static ConfigEntry<bool> CFGthunderPassiveLightning2 { get; set; }
        public static ConfigEntry<bool> CFGthunderPassiveLightning3 { get; set; }
        public static ConfigEntry<bool> CFGthunderLightningLine2 { get; set; }
        public static ConfigEntry<bool> CFGthunderLightningLine3 { get; set; }
        public static ConfigEntry<float> CFGthunderLightningLineDelayMult { get; set; }
        public static ConfigEntry<float> CFGthunderLightningLineInterval { get; set; }
        public static ConfigEntry<int> CFGthunderPulseFissures { get; set; }
        public static ConfigEntry<float> CFGthunderGeodeBarrier { get; set; }
        public static ConfigEntry<float> CFGthunderGeodeHeal { get; set; }
        public static ConfigEntry<bool> CFGthunderGeodeElite { get; set; }
        public static ConfigEntry<bool> CFGthunderGeodeArmor { get; set; }
        public static ConfigEntry<int> CFGthunderGeodeHP { get; set; }
        public static ConfigEntry<bool> CFGthunderGeodeGolems { get; set; }
        public static ConfigEntry<int> CFGthunderGeodeGolemHP { get; set; }
        public static ConfigEntry<bool> CFGthunderSlamPatterns { get; set; }
        public static ConfigEntry<int> CFGthunderSlamScatters { get; set; }
        public static ConfigEntry<float> CFGthunderSlamScatterDelay { get; set; }
        public static ConfigEntry<int> CFGthunderSlamFissures { get; set; }
        public static ConfigEntry<float> CFGthunderSlamWindupMult { get; set; }
        public static ConfigEntry<bool> CFGthunderDashParry { get; set; }
        public static ConfigEntry<float> CFGthunderDashParryDuration { get; set; }
        public static ConfigEntry<bool> CFGthunderDashParryAll { get; set; }
        public static ConfigEntry<float> CFGthunderDashWindup { get; set; }
        public static ConfigEntry<bool> CFGthunderDashEnable { get; set; }
        public static ConfigEntry<float> CFGthunderDashCooldown { get; set; }
        public static ConfigEntry<float> CFGthunderOfferingSpeedMult { get; set; }
        public static ConfigEntry<bool> CFGthunderOfferingProjectiles { get; set; }
        public static ConfigEntry<bool> CFGthunderOfferingStakes { get; set; }
        public static ConfigEntry<int> CFGthunderCrystalCount { get; set; }
        public static ConfigEntry<int> CFGthunderCrystalShards { get; set; }
        public static ConfigEntry<int> CFGthunderCrystalFissures { get; set; }
        public static ConfigEntry<float> CFGthunderLaserDuration { get; set; }
        public static ConfigEntry<bool> CFGthunderLeapLightningPatterns { get; set; }
        public static ConfigEntry<float> CFGthunderLeapLightningMult { get; set; }
        public static ConfigEntry<float> CFGthunderLeapDurationMult { get; set; }
        public static ConfigEntry<float> CFGthunderLaserCooldownMult { get; set; }
        public static ConfigEntry<bool> CFGthunderShockwaveEnable { get; set; }
        public static ConfigEntry<float> CFGthunderShockwaveDelay { get; set; }
        public static ConfigEntry<float> CFGthunderShockwaveInterval { get; set; }
        public static ConfigEntry<int> CFGthunderShockwaveCount { get; set; }
        public static ConfigEntry<float> CFGthunderShockwaveDamage { get; set; }
        public static ConfigEntry<bool> CFGthunderDevastatorOrbs { get; set; }
        /// <summary>
        /// Eye of the Storm entries. The enable and sharing entries are restart-required.
        /// </summary>
        public static ConfigEntry<bool> CFGeyeEnable { get; set; }
        public static ConfigEntry<bool> CFGeyeSharing { get; set; }
        public static ConfigEntry<float> CFGeyeDamage { get; set; }
        public static ConfigEntry<int> CFGeyeLightningCount { get; set; }
        public static ConfigEntry<float> CFGeyeLightningDamage { get; set; }
        public static ConfigEntry<float> CFGeyeLightningDelay { get; set; }
        public static ConfigEntry<float> CFGeyeLightningInterval { get; set; }
        public static ConfigEntry<float> CFGeyeLightningRadius { get; set; }
        public static ConfigEntry<float> CFGeyeLightningRange { get; set; }
        /// <summary>
        /// Aurelionite entries. The regen and the four stat entries are restart-required.
        /// </summary>
        public static ConfigEntry<bool> CFGauriEnable { get; set; }
        public static ConfigEntry<float> CFGauriRegen { get; set; }
        public static ConfigEntry<bool> CFGauriAdaptiveArmor { get; set; }
        public static ConfigEntry<bool> CFGauriFixedSpawn { get; set; }
        public static ConfigEntry<bool> CFGauriReducedStats { get; set; }
        public static ConfigEntry<float> CFGauriDamageMultFS { get; set; }
        public static ConfigEntry<float> CFGauriSpeedMultFS { get; set; }
        public static ConfigEntry<float> CFGauriBaseHP { get; set; }
        public static ConfigEntry<float> CFGauriLevelHP { get; set; }
        public static ConfigEntry<float> CFGauriBaseArmor { get; set; }
        public static ConfigEntry<float> CFGauriLevelArmor { get; set; }
        public static ConfigEntry<bool> CFGauriSwordEnable { get; set; }
        public static ConfigEntry<float> CFGauriSwordDelay { get; set; }
        public static ConfigEntry<float> CFGauriSwordInterval { get; set; }
        public static ConfigEntry<bool> CFGauriCrownEnable { get; set; }
        public static ConfigEntry<int> CFGauriCrownLasers { get; set; }
        public static ConfigEntry<int> CFGauriCrownLasersFS { get; set; }
        public static ConfigEntry<float> CFGauriCrownSpinSpeed { get; set; }
        public static ConfigEntry<float> CFGauriCrownDuration { get; set; }
        public static ConfigEntry<float> CFGauriCrownDamage { get; set; }
        public static ConfigEntry<float> CFGauriCrownDamageDelay { get; set; }
        public static ConfigEntry<bool> CFGauriCrownBypassArmor { get; set; }
        public static ConfigEntry<bool> CFGauriBeamEnable { get; set; }
        public static ConfigEntry<float> CFGauriBeamFrequency { get; set; }
        public static ConfigEntry<float> CFGauriBeamProjectileDamage { get; set; }
        public static ConfigEntry<float> CFGauriBeamProjectileSpeed { get; set; }
        public static ConfigEntry<float> CFGauriBeamProjectileSpread { get; set; }
        public static ConfigEntry<float> CFGauriBeamProjectileAccuracy { get; set; }
        public static ConfigEntry<float> CFGauriBeamDuration { get; set; }
        public static ConfigEntry<float> CFGauriBeamDamage { get; set; }
        public static ConfigEntry<float> CFGauriBeamRadius { get; set; }
        public static ConfigEntry<float> CFGauriBeamForce { get; set; }
        public static ConfigEntry<bool> CFGauriBeamIgnite { get; set; }
        /// <summary>
        /// Gilded Coast entries. The beacon timer and extension are integer seconds.
        /// </summary>
        public static ConfigEntry<bool> CFGcoastEnable { get; set; }
        public static ConfigEntry<float> CFGcoastSpawnTimer { get; set; }
        public static ConfigEntry<float> CFGcoastSpawnReduction { get; set; }
        public static ConfigEntry<float> CFGcoastBaseArmor { get; set; }
        public static ConfigEntry<float> CFGcoastBeaconArmor { get; set; }
        public static ConfigEntry<int> CFGcoastBeaconTimer { get; set; }
        public static ConfigEntry<int> CFGcoastBeaconExtension { get; set; }
        public static ConfigEntry<float> CFGcoastGoldMult { get; set; }
        public static ConfigEntry<bool> CFGcoastBonusChest { get; set; }
        /// <summary>
        /// Raw comma-separated text as typed. No splitting or trimming happens here.
        /// </summary>
        public static ConfigEntry<string> CFGhalcyonStages { get; set; }
        public static ConfigEntry<float> CFGhalcyonChanceMult { get; set; }
        public static ConfigEntry<bool> CFGhalcyonStage5 { get; set; }
        public static ConfigEntry<bool> CFGmeridianReduceLightning { get; set; }
        public static ConfigEntry<float> CFGmeridianSpawnMult { get; set; }
        public static ConfigEntry<float> CFGmeridianMoneyMult { get; set; }
        public static ConfigEntry<bool> CFGmeridianGeodeSpawns { get; set; }
        public static ConfigEntry<float> CFGmeridianGeodeCredits { get; set; }
        public static ConfigEntry<float> CFGmeridianGeodeScaling { get; set; }
        public static ConfigEntry<bool> CFGvoidGeodes { get; set; }
        /// <summary>
        /// Holds the raw stored count, which may exceed 9. The cap is applied only to the
        /// voidGeodeCount field.
        /// </summary>
        public static ConfigEntry<int> CFGvoidGeodeCount { get; set; }
        public static ConfigEntry<float> CFGvoidLightIntensity { get; set; }
        /// <summary>
        /// Bound restart-required, like the intensity entry above it.
        /// </summary>
        public static ConfigEntry<float> CFGvoidLightRange { get; set; }
    }
}
