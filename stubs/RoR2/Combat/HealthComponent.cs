// Stand-in for RoR2.HealthComponent: health, shield and barrier; TakeDamage -> TakeDamageProcess subtracts the
// damage (after parry, armour and lunar ruin), reports it to GlobalEventManager and handles death; with the
// On./IL. hook declarations for the methods src/ hooks.
using System.Runtime.CompilerServices;
using RoR2.PostProcessing;
using UnityEngine;

namespace RoR2
{
    public class HealthComponent : MonoBehaviour
    {
        /// <summary>The item stacks the damage rules read.</summary>
        public struct ItemCounts
        {
            public int adaptiveArmor;
        }

        /// <summary>The attacker of a hit, held in an object as the damage rules pass it around.</summary>
        public class AttackerInfo
        {
            public CharacterBody attackerBody;
        }

        public CharacterBody body;
        public float health;
        public float shield;
        public float barrier;
        public bool godMode;
        public bool dontShowHealthbar;
        public float adaptiveArmorValue;
        public ItemCounts itemCounts;
        public ScreenDamageCalculator screenDamageCalculator;
        public float lastHitTime = float.NegativeInfinity;
        public GameObject lastHitAttacker;
        bool deathReported;

        public float fullHealth => body ? body.maxHealth : 0f;
        public float fullShield => body ? body.maxShield : 0f;
        public float fullBarrier => fullCombinedHealth;
        public float fullCombinedHealth => fullHealth + fullShield;
        public float combinedHealth => health + shield + barrier;
        public float combinedHealthFraction => fullCombinedHealth > 0f ? combinedHealth / fullCombinedHealth : 0f;
        public bool alive => health > 0f;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            if (!alive) return;
            if (barrier > 0f) barrier = Mathf.Max(0f, barrier - fullBarrier / 30f * dt);
            if (adaptiveArmorValue > 0f) adaptiveArmorValue = Mathf.Max(0f, adaptiveArmorValue - 40f * dt);
            if (body && body.regen != 0f) Heal(body.regen * dt, default(ProcChainMask), false);
        }

        public void UpdateItemCounts()
        {
            Inventory inventory = body ? body.inventory : null;
            itemCounts.adaptiveArmor = inventory ? inventory.GetItemCountEffective(RoR2Content.Items.AdaptiveArmor) : 0;
        }

        /// <summary>The game's entry for a hit; the work is in TakeDamageProcess.</summary>
        public void TakeDamage(DamageInfo damageInfo)
        {
            // Only a null hit is turned away before the work starts. The game's TakeDamage also
            // returns early, logging a warning, when it is not run on the server; this stub never
            // checks for the server.
            if (damageInfo == null) return;
            TakeDamageProcess(damageInfo);
        }

        public void TakeDamageProcess(DamageInfo damageInfo) => StandIn.Hooks.Chain<On.RoR2.HealthComponent.orig_TakeDamageProcess>()(this, damageInfo);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_TakeDamageProcess(DamageInfo damageInfo)
        {
            // Only death and godMode stop a hit before parrying is checked. The game also rejects
            // hits on a body that has the HiddenInvincibility buff, and this stub lets those hits
            // through.
            if (!alive || godMode) return;
            var attackerInfo = new AttackerInfo();
            attackerInfo.attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            if (body.HasBuff(DLC3Content.Buffs.Parrying)) ProcParry(damageInfo);
            if (damageInfo.rejected) return;

            // An attacker with SureProc lands a critical hit.
            if (attackerInfo.attackerBody && attackerInfo.attackerBody.HasBuff(DLC3Content.Buffs.SureProc))
                damageInfo.crit = true;

            float damage = damageInfo.damage;
            if (damageInfo.crit) damage *= attackerInfo.attackerBody ? attackerInfo.attackerBody.critMultiplier : 2f;

            // Each lunar ruin stack adds 10 % to an attacker's damage (hits from no one, such as storm lightning, take none).
            float ruinBonus = 0f;
            if (attackerInfo.attackerBody) ruinBonus = 0.1f * body.GetBuffCount(DLC2Content.Buffs.lunarruin);
            damage *= 1f + ruinBonus;

            if ((damageInfo.damageType.damageType & DamageType.BypassArmor) == 0)
            {
                float armor = body.armor + adaptiveArmorValue;
                damage *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            }
            if (itemCounts.adaptiveArmor > 0 && fullCombinedHealth > 0f)
            {
                float armorGain = damage / fullCombinedHealth * 100f * 30f;
                adaptiveArmorValue = Mathf.Min(adaptiveArmorValue + armorGain, 400f);
            }

            float finalDamage = damage;
            float combinedBefore = combinedHealth;
            float remaining = finalDamage;
            if (barrier > 0f) { float taken = Mathf.Min(barrier, remaining); barrier -= taken; remaining -= taken; }
            if (shield > 0f) { float taken = Mathf.Min(shield, remaining); shield -= taken; remaining -= taken; }
            health -= remaining;
            if ((damageInfo.damageType.damageType & DamageType.NonLethal) != 0 && health < 1f) health = 1f;
            lastHitTime = Time.time;
            lastHitAttacker = damageInfo.attacker;

            var report = new DamageReport(damageInfo, this, finalDamage, combinedBefore);
            GlobalEventManager.ServerDamageDealt(report);
            if (damageInfo.procCoefficient > 0f && damageInfo.attacker)
                GlobalEventManager.instance.ProcessHitEnemy(damageInfo, gameObject);
            if (!alive && !deathReported)
            {
                deathReported = true;
                GlobalEventManager.instance.OnCharacterDeath(report);
            }
        }

        /// <summary>A parrying body turns the hit away.</summary>
        public void ProcParry(DamageInfo damageInfo) => StandIn.Hooks.Chain<On.RoR2.HealthComponent.orig_ProcParry>()(this, damageInfo);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_ProcParry(DamageInfo damageInfo)
        {
            damageInfo.rejected = true;
            if (body && !body.HasBuff(DLC3Content.Buffs.SureProc)) body.AddBuff(DLC3Content.Buffs.SureProc);
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            // Healing has no server check here. The game's Heal does nothing and returns 0 when it
            // is called off the server.
            if (!alive || amount <= 0f) return 0f;
            float before = health;
            health = Mathf.Min(health + amount, fullHealth);
            return health - before;
        }

        public float HealFraction(float fraction, ProcChainMask procChainMask) => Heal(fraction * fullHealth, procChainMask, true);

        public void AddBarrier(float value)
        {
            if (!alive) return;
            barrier = Mathf.Min(barrier + value, fullBarrier);
        }

        public void Suicide(GameObject killerOverride = null, GameObject inflictorOverride = null, DamageTypeCombo damageType = default)
        {
            if (!alive) return;
            damageType.damageType |= DamageType.BypassArmor;
            TakeDamage(new DamageInfo { damage = combinedHealth * 10f, attacker = killerOverride, inflictor = inflictorOverride, position = transform.position, damageType = damageType, procCoefficient = 0f });
        }
    }
}

namespace On.RoR2
{
    public static class HealthComponent
    {
        public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public static event hook_TakeDamageProcess TakeDamageProcess { add => StandIn.Hooks.Add<orig_TakeDamageProcess>(value); remove => StandIn.Hooks.Remove<orig_TakeDamageProcess>(value); }

        public delegate void orig_ProcParry(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_ProcParry(orig_ProcParry orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public static event hook_ProcParry ProcParry { add => StandIn.Hooks.Add<orig_ProcParry>(value); remove => StandIn.Hooks.Remove<orig_ProcParry>(value); }
    }
}

namespace IL.RoR2
{
    public static class HealthComponent
    {
        public static event MonoMod.Cil.ILContext.Manipulator TakeDamageProcess { add => StandIn.ILHooks.Add<global::On.RoR2.HealthComponent.orig_TakeDamageProcess>(value); remove => StandIn.ILHooks.Remove<global::On.RoR2.HealthComponent.orig_TakeDamageProcess>(value); }
    }
}
