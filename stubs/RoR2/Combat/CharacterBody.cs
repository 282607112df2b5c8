// Stand-in for RoR2.CharacterBody: stats from base + level values and R2API's RecalculateStatsAPI, buffs and
// timed buffs that expire as the world ticks, items through its Inventory and item behaviours; with the
// On./IL. hook declarations for the methods src/ hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2.PostProcessing;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Keeps a body's stats, buff counts and timed buffs for code that hooks it. FixedUpdate counts
    /// each timed stack down, drops a buff stack when its timer runs out, and calls
    /// RecalculateStats while statsDirty is set; any change to a buff count sets that flag.
    /// RecalculateStats raises R2API's stat event, combines the results with base and per-level
    /// values, and then clamps the HealthComponent's health and shield. The hookable methods run
    /// through StandIn.Hooks.Chain to their orig_ bodies, and the On. and IL. classes register
    /// hooks there.
    /// </summary>
    public enum VisibilityLevel { Invisible, Cloaked, Revealed, Visible }

    public class CharacterBody : MonoBehaviour
    {
        public static readonly List<CharacterBody> instancesList = new List<CharacterBody>();

        public static class CommonAssets
        {
            public static GameObject parryActivateEffect = GameObject.CreateTemplate("ParryActivateEffect");
            public static GameObject parryEffect = GameObject.CreateTemplate("ParryEffect");
        }

        /// <summary>One stack of a timed buff, with its own timer.</summary>
        public class TimedBuff
        {
            public BuffIndex buffIndex;
            public BuffDef buffDef;
            public float timer;
            public float totalDuration;
        }

        /// <summary>A component an item adds to its holder's body (see AddItemBehavior).</summary>
        public class ItemBehavior : MonoBehaviour
        {
            public CharacterBody body;
            public int stack;
        }

        public string baseNameToken = "";
        public string subtitleNameToken = "";
        public bool isPlayerControlled;
        public bool isChampion;
        public float radius = 1f;
        public int level = 1;

        public float baseMaxHealth = 100f, levelMaxHealth;
        public float baseMaxShield, levelMaxShield;
        public float baseRegen, levelRegen;
        public float baseMoveSpeed = 7f, levelMoveSpeed;
        public float baseAcceleration = 80f;
        public float baseJumpPower = 15f;
        public float baseDamage = 12f, levelDamage;
        public float baseAttackSpeed = 1f, levelAttackSpeed;
        public float baseCrit = 1f, levelCrit;
        public float baseArmor, levelArmor;

        public float maxHealth { get; set; }
        public float maxShield { get; set; }
        public float regen { get; set; }
        public float moveSpeed { get; set; }
        public float acceleration { get; set; }
        public float jumpPower { get; set; }
        public float damage { get; set; }
        public float attackSpeed { get; set; }
        public float crit { get; set; }
        public float critMultiplier { get; set; } = 2f;
        public float armor { get; set; }
        public float cursePenalty { get; set; } = 1f;
        public bool statsDirty;
        public float spreadBloomAngle;
        public float aimTimer;

        public Transform coreTransform;
        public Transform aimOriginTransform;
        public HurtBox mainHurtBox;
        public HurtBoxGroup hurtBoxGroup;
        public GameObject masterObject;
        public ScreenDamageCalculatorDisabledSkills screenDamageSkillsDisabled;

        public readonly List<TimedBuff> timedBuffs = new List<TimedBuff>();
        Dictionary<BuffDef, int> buffCounts = new Dictionary<BuffDef, int>();
        bool statsInitialized;

        public CharacterMaster master => masterObject ? masterObject.GetComponent<CharacterMaster>() : null;
        public Inventory inventory
        {
            get
            {
                CharacterMaster m = master;
                if (m && m.inventory) return m.inventory;
                return GetComponent<Inventory>();
            }
        }
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public SetStateOnHurt setStateOnHurt => GetComponent<SetStateOnHurt>();
        public Vector3 corePosition => coreTransform ? coreTransform.position : transform.position;
        public Vector3 footPosition => transform.position;
        public Vector3 aimOrigin => aimOriginTransform ? aimOriginTransform.position : corePosition;
        public TeamIndex teamIndex => teamComponent ? teamComponent.teamIndex : TeamIndex.None;

        void Awake()
        {
            // Instances must not share the template's collections (Instantiate copies fields as they are).
            buffCounts = new Dictionary<BuffDef, int>(buffCounts);
            var copied = timedBuffs.Select(t => new TimedBuff { buffIndex = t.buffIndex, buffDef = t.buffDef, timer = t.timer, totalDuration = t.totalDuration }).ToList();
            timedBuffs.Clear();
            timedBuffs.AddRange(copied);
            if (!coreTransform) coreTransform = transform;
            HealthComponent hc = GetComponent<HealthComponent>();
            if (hc) hc.body = this;
        }

        void OnEnable() { if (!gameObject.isTemplateObject && !instancesList.Contains(this)) instancesList.Add(this); }
        void OnDisable() => instancesList.Remove(this);
        void OnDestroy() => instancesList.Remove(this);

        void Start()
        {
            RecalculateStats();
            // A spawn state entered in the same frame may still write base stats; the first tick takes them up.
            statsDirty = true;
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                if (i >= timedBuffs.Count) continue;
                TimedBuff t = timedBuffs[i];
                t.timer -= dt;
                if (t.timer <= 0f)
                {
                    timedBuffs.RemoveAt(i);
                    RemoveBuff(t.buffDef ?? BuffCatalog.GetBuffDef(t.buffIndex));
                }
            }
            if (aimTimer > 0f) aimTimer -= dt;
            spreadBloomAngle = Mathf.Max(0f, spreadBloomAngle - dt * 4f);
            if (statsDirty) RecalculateStats();
        }

        // ---- buffs ----
        static BuffDef Def(BuffIndex buffIndex) => BuffCatalog.GetBuffDef(buffIndex);

        public int GetBuffCount(BuffDef buffDef) => buffDef != null && buffCounts.TryGetValue(buffDef, out int n) ? n : 0;
        public int GetBuffCount(BuffIndex buffIndex) => GetBuffCount(Def(buffIndex));
        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;
        public bool HasBuff(BuffIndex buffIndex) => GetBuffCount(buffIndex) > 0;

        public void AddBuff(BuffDef buffDef) { if (buffDef != null) SetBuffCount(buffDef, buffDef.canStack ? GetBuffCount(buffDef) + 1 : 1); }
        public void AddBuff(BuffIndex buffIndex) => AddBuff(Def(buffIndex));
        public void RemoveBuff(BuffDef buffDef) { if (buffDef != null && GetBuffCount(buffDef) > 0) SetBuffCount(buffDef, GetBuffCount(buffDef) - 1); }
        public void RemoveBuff(BuffIndex buffIndex) => RemoveBuff(Def(buffIndex));
        public void SetBuffCount(BuffIndex buffIndex, int newCount) => SetBuffCount(Def(buffIndex), newCount);

        void SetBuffCount(BuffDef buffDef, int newCount)
        {
            if (buffDef == null) return;
            int old = GetBuffCount(buffDef);
            newCount = Math.Max(0, newCount);
            if (!buffDef.canStack) newCount = Math.Min(newCount, 1);
            if (old == newCount) return;
            if (newCount == 0) buffCounts.Remove(buffDef); else buffCounts[buffDef] = newCount;
            statsDirty = true;
            if (newCount == 0)
            {
                timedBuffs.RemoveAll(t => t.buffDef == buffDef);
                OnBuffFinalStackLost(buffDef);
            }
        }

        /// <summary>Adds one stack that runs out after duration (a buff that cannot stack has its timer renewed).</summary>
        public void AddTimedBuff(BuffDef buffDef, float duration) => StandIn.Hooks.Chain<On.RoR2.CharacterBody.orig_AddTimedBuff_BuffDef_float>()(this, buffDef, duration);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_AddTimedBuff_BuffDef_float(BuffDef buffDef, float duration)
        {
            if (buffDef == null) return;
            if (!buffDef.canStack && HasBuff(buffDef))
            {
                TimedBuff existing = timedBuffs.FirstOrDefault(t => t.buffDef == buffDef);
                if (existing != null) { existing.timer = Mathf.Max(existing.timer, duration); existing.totalDuration = Mathf.Max(existing.totalDuration, duration); }
                return;
            }
            timedBuffs.Add(new TimedBuff { buffDef = buffDef, buffIndex = buffDef.buffIndex, timer = duration, totalDuration = duration });
            AddBuff(buffDef);
        }

        /// <summary>Adds one stack up to maxStacks; at the cap the stack closest to running out is renewed instead.</summary>
        public void AddTimedBuff(BuffDef buffDef, float duration, int maxStacks) => StandIn.Hooks.Chain<On.RoR2.CharacterBody.orig_AddTimedBuff_BuffDef_float_int>()(this, buffDef, duration, maxStacks);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_AddTimedBuff_BuffDef_float_int(BuffDef buffDef, float duration, int maxStacks)
        {
            if (buffDef == null) return;
            if (GetBuffCount(buffDef) < maxStacks) { AddTimedBuff(buffDef, duration); return; }
            TimedBuff shortest = timedBuffs.Where(t => t.buffDef == buffDef).OrderBy(t => t.timer).FirstOrDefault();
            if (shortest != null) { shortest.timer = duration; shortest.totalDuration = duration; }
        }

        public void AddTimedBuff(BuffIndex buffIndex, float duration) => AddTimedBuff(Def(buffIndex), duration);

        /// <summary>Sets the timer of every timed stack of the buff (and its total duration when maxDuration).</summary>
        public void SetTimedBuffDurationIfPresent(BuffDef buffDef, float duration, bool maxDuration = true)
        {
            foreach (TimedBuff t in timedBuffs)
                if (t.buffDef == buffDef)
                {
                    t.timer = duration;
                    if (maxDuration) t.totalDuration = duration;
                }
        }

        public void ClearTimedBuffs(BuffDef buffDef)
        {
            foreach (TimedBuff t in timedBuffs.Where(t => t.buffDef == buffDef).ToList()) { timedBuffs.Remove(t); RemoveBuff(buffDef); }
        }

        public IEnumerable<BuffDef> activeBuffs => buffCounts.Keys.ToList();

        public void OnBuffFinalStackLost(BuffDef buffDef) => StandIn.Hooks.Chain<On.RoR2.CharacterBody.orig_OnBuffFinalStackLost>()(this, buffDef);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnBuffFinalStackLost(BuffDef buffDef)
        {
            statsDirty = true;
        }

        // ---- items ----
        public void OnInventoryChanged() => StandIn.Hooks.Chain<On.RoR2.CharacterBody.orig_OnInventoryChanged>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnInventoryChanged()
        {
            RecalculateStats();
        }

        /// <summary>Adds (stack > 0) or removes (stack 0) the item behaviour T, setting its body and stack.</summary>
        public T AddItemBehavior<T>(int stack) where T : ItemBehavior
        {
            T behavior = GetComponent<T>();
            if (stack > 0)
            {
                if (!behavior)
                {
                    behavior = gameObject.AddComponent<T>();
                    behavior.body = this;
                    behavior.enabled = true;
                }
                behavior.body = this;
                behavior.stack = stack;
                return behavior;
            }
            if (behavior) Destroy(behavior);
            return null;
        }

        // ---- stats ----
        /// <summary>Stats from base and level values, items and buffs, and R2API's GetStatCoefficients handlers.</summary>
        public void RecalculateStats()
        {
            // Beyond R2API's handlers, only the BoostHp and BoostDamage items and the ArmorBoost
            // buff count here, and no sprinting multiplier is applied. The game's own
            // recalculation reads many more items and buffs, and it speeds up a sprinting body.
            var args = new R2API.RecalculateStatsAPI.StatHookEventArgs();
            R2API.RecalculateStatsAPI.Raise(this, args);
            Inventory inv = inventory;
            int boostHp = inv ? inv.GetItemCountEffective(RoR2Content.Items.BoostHp) : 0;
            int boostDamage = inv ? inv.GetItemCountEffective(RoR2Content.Items.BoostDamage) : 0;
            float lvl = level - 1;

            float oldMaxHealth = maxHealth;
            maxHealth = (baseMaxHealth + levelMaxHealth * lvl + args.baseHealthAdd) * (1f + args.healthMultAdd + 0.1f * boostHp) / cursePenalty;
            maxShield = (baseMaxShield + levelMaxShield * lvl + args.baseShieldAdd) * (1f + args.shieldMultAdd);
            regen = (baseRegen + levelRegen * lvl + args.baseRegenAdd) * (1f + args.regenMultAdd);
            float speed = (baseMoveSpeed + levelMoveSpeed * lvl + args.baseMoveSpeedAdd) * (1f + args.moveSpeedMultAdd) / (1f + args.moveSpeedReductionMultAdd);
            moveSpeed = speed * args.moveSpeedTotalMult;
            acceleration = baseMoveSpeed > 0f ? baseAcceleration * moveSpeed / baseMoveSpeed : baseAcceleration;
            jumpPower = (baseJumpPower + args.jumpPowerAdd) * (1f + args.jumpPowerMultAdd);
            damage = (baseDamage + levelDamage * lvl + args.baseDamageAdd) * (1f + args.damageMultAdd + 0.1f * boostDamage) * args.damageTotalMult;
            attackSpeed = (baseAttackSpeed + levelAttackSpeed * lvl + args.baseAttackSpeedAdd) * (1f + args.attackSpeedMultAdd) / (1f + args.attackSpeedReductionMultAdd) * args.attackSpeedTotalMult;
            crit = baseCrit + levelCrit * lvl + args.critAdd;
            critMultiplier = 2f + args.critDamageMultAdd;
            armor = baseArmor + levelArmor * lvl + args.armorAdd + (HasBuff(RoR2Content.Buffs.ArmorBoost) ? 200f : 0f);
            armor *= args.armorTotalMult;
            statsDirty = false;

            HealthComponent hc = healthComponent;
            if (hc)
            {
                if (!statsInitialized && hc.health <= 0f) hc.health = maxHealth;
                else if (maxHealth > oldMaxHealth && hc.alive) hc.health += maxHealth - oldMaxHealth;
                hc.health = Mathf.Min(hc.health, maxHealth);
                if (!statsInitialized) hc.shield = maxShield;
                hc.shield = Mathf.Min(hc.shield, maxShield);
            }
            statsInitialized = true;
        }

        public void MarkAllStatsDirty() => statsDirty = true;
        public void AddSpreadBloom(float value) => spreadBloomAngle = Mathf.Min(spreadBloomAngle + value, 10f);
        public void SetAimTimer(float duration) => aimTimer = duration;

        /// <summary>
        /// Both overloads always return Visible in this stub, whatever the buffs or the observer.
        /// In the game a body with a cloak buff is Cloaked to other teams and Revealed to its own.
        /// </summary>
        public VisibilityLevel GetVisibilityLevel(CharacterBody observer) => VisibilityLevel.Visible;
        public VisibilityLevel GetVisibilityLevel(TeamIndex observerTeam) => VisibilityLevel.Visible;

        // ---- temporary visual effects ----
        public TemporaryVisualEffect teslaFieldEffect;
        public static GameObject teslaFieldEffectPrefab = GameObject.CreateTemplate("TeslaFieldBuffEffect");
        public TemporaryVisualEffect shockDamageEnergizedEffect;
        public static GameObject shockDamageEnergizedEffectPrefab = GameObject.CreateTemplate("ShockDamageEnergizedEffect");

        public void UpdateAllTemporaryVisualEffects() => StandIn.Hooks.Chain<On.RoR2.CharacterBody.orig_UpdateAllTemporaryVisualEffects>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_UpdateAllTemporaryVisualEffects()
        {
            // Only these two buff effects are kept in this stub, while the game updates a long
            // list of temporary effects here.
            UpdateSingleTemporaryVisualEffect(ref teslaFieldEffect, teslaFieldEffectPrefab, radius, HasBuff(RoR2Content.Buffs.TeslaField), "");
            UpdateSingleTemporaryVisualEffect(ref shockDamageEnergizedEffect, shockDamageEnergizedEffectPrefab, radius, HasBuff(DLC3Content.Buffs.ShockDamageEnergized), "");
        }

        /// <summary>Shows the effect while active (an instance parented to the body) and removes it otherwise.</summary>
        public void UpdateSingleTemporaryVisualEffect(ref TemporaryVisualEffect tempEffect, GameObject tempEffectPrefab, float effectRadius, bool active, string childLocatorOverride)
        {
            // childLocatorOverride is ignored, and the effect always follows coreTransform. The
            // game parents the effect to the named child of the model's ChildLocator when this is
            // set.
            bool shown = tempEffect != null;
            if (shown == active) return;
            if (active)
            {
                GameObject effect = Instantiate(tempEffectPrefab, corePosition, Quaternion.identity);
                tempEffect = effect.GetComponent<TemporaryVisualEffect>() ?? effect.AddComponent<TemporaryVisualEffect>();
                tempEffect.parentTransform = coreTransform;
                tempEffect.visualState = TemporaryVisualEffect.VisualState.Enter;
                tempEffect.healthComponent = healthComponent;
                tempEffect.radius = effectRadius;
            }
            else
            {
                tempEffect.visualState = TemporaryVisualEffect.VisualState.Exit;
                // The effect is destroyed at once in this stub. In the game, setting Exit lets the
                // effect play its exit and remove itself, so there is no Destroy call there.
                Destroy(tempEffect.gameObject);
                tempEffect = null;
            }
        }

        void LateUpdate() => UpdateAllTemporaryVisualEffects();
    }

    /// <summary>A visual effect a body shows while it has a buff (see CharacterBody.UpdateSingleTemporaryVisualEffect).</summary>
    public class TemporaryVisualEffect : MonoBehaviour
    {
        public enum VisualState { Enter, Exit }
        public VisualState visualState;
        public Transform parentTransform;
        public HealthComponent healthComponent;
        public float radius = 1f;
    }
}

namespace On.RoR2
{
    public static class CharacterBody
    {
        public delegate void orig_AddTimedBuff_BuffDef_float(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, float duration);
        public delegate void hook_AddTimedBuff_BuffDef_float(orig_AddTimedBuff_BuffDef_float orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, float duration);
        public static event hook_AddTimedBuff_BuffDef_float AddTimedBuff_BuffDef_float { add => StandIn.Hooks.Add<orig_AddTimedBuff_BuffDef_float>(value); remove => StandIn.Hooks.Remove<orig_AddTimedBuff_BuffDef_float>(value); }

        public delegate void orig_AddTimedBuff_BuffDef_float_int(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, float duration, int maxStacks);
        public delegate void hook_AddTimedBuff_BuffDef_float_int(orig_AddTimedBuff_BuffDef_float_int orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, float duration, int maxStacks);
        public static event hook_AddTimedBuff_BuffDef_float_int AddTimedBuff_BuffDef_float_int { add => StandIn.Hooks.Add<orig_AddTimedBuff_BuffDef_float_int>(value); remove => StandIn.Hooks.Remove<orig_AddTimedBuff_BuffDef_float_int>(value); }

        public delegate void orig_OnBuffFinalStackLost(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public delegate void hook_OnBuffFinalStackLost(orig_OnBuffFinalStackLost orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public static event hook_OnBuffFinalStackLost OnBuffFinalStackLost { add => StandIn.Hooks.Add<orig_OnBuffFinalStackLost>(value); remove => StandIn.Hooks.Remove<orig_OnBuffFinalStackLost>(value); }

        public delegate void orig_OnInventoryChanged(global::RoR2.CharacterBody self);
        public delegate void hook_OnInventoryChanged(orig_OnInventoryChanged orig, global::RoR2.CharacterBody self);
        public static event hook_OnInventoryChanged OnInventoryChanged { add => StandIn.Hooks.Add<orig_OnInventoryChanged>(value); remove => StandIn.Hooks.Remove<orig_OnInventoryChanged>(value); }

        public delegate void orig_UpdateAllTemporaryVisualEffects(global::RoR2.CharacterBody self);
        public delegate void hook_UpdateAllTemporaryVisualEffects(orig_UpdateAllTemporaryVisualEffects orig, global::RoR2.CharacterBody self);
        public static event hook_UpdateAllTemporaryVisualEffects UpdateAllTemporaryVisualEffects { add => StandIn.Hooks.Add<orig_UpdateAllTemporaryVisualEffects>(value); remove => StandIn.Hooks.Remove<orig_UpdateAllTemporaryVisualEffects>(value); }
    }
}

namespace IL.RoR2
{
    public static class CharacterBody
    {
        public static event MonoMod.Cil.ILContext.Manipulator UpdateAllTemporaryVisualEffects { add => StandIn.ILHooks.Add<global::On.RoR2.CharacterBody.orig_UpdateAllTemporaryVisualEffects>(value); remove => StandIn.ILHooks.Remove<global::On.RoR2.CharacterBody.orig_UpdateAllTemporaryVisualEffects>(value); }
    }
}
