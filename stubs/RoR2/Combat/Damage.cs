// Stand-in for the game's damage values: DamageType, DamageTypeExtended, DamageSource, DamageColorIndex,
// DamageTypeCombo (which also carries R2API's modded damage types), DamageInfo, DamageReport, ProcChainMask.
using System;
using UnityEngine;

namespace RoR2
{
    [Flags]
    public enum DamageType : uint
    {
        Generic = 0,
        NonLethal = 1,
        BypassArmor = 2,
        IgniteOnHit = 128,
        Shock5s = 16384,
        AOE = 131072,
        ApplyMercExpose = 67108864,
    }

    [Flags]
    public enum DamageTypeExtended : uint
    {
        Generic = 0,
        GenericUtility = 8192,
    }

    [Flags]
    public enum DamageSource : uint
    {
        NoneSpecified = 0,
        Primary = 1,
        Secondary = 2,
        Utility = 4,
        Special = 8,
        Equipment = 16,
        Item = 32,
    }

    public enum DamageColorIndex : byte
    {
        Default,
        Heal,
        Item,
        Bleed,
        Void = 13,
        Count = 17,
    }

    public enum ProcType { Behemoth, ChainLightning, Count }

    public struct ProcChainMask
    {
        public uint mask;
        public void AddProc(ProcType procType) => mask |= 1u << (int)procType;
        public bool HasProc(ProcType procType) => (mask & (1u << (int)procType)) != 0;
    }

    /// <summary>A damage type with its extended flags and source; R2API's modded types ride along in moddedDamageTypes.</summary>
    public struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageTypeExtended damageTypeExtended;
        public DamageSource damageSource;
        /// <summary>Bit i set = R2API modded damage type i (see R2API.DamageAPI).</summary>
        public ulong moddedDamageTypes;

        public DamageTypeCombo(DamageType damageType, DamageTypeExtended damageTypeExtended, DamageSource damageSource)
        {
            this.damageType = damageType;
            this.damageTypeExtended = damageTypeExtended;
            this.damageSource = damageSource;
            moddedDamageTypes = 0;
        }

        public bool IsDamageSourceSkillBased => (damageSource & (DamageSource.Primary | DamageSource.Secondary | DamageSource.Utility | DamageSource.Special)) != 0;

        public static implicit operator DamageTypeCombo(DamageType damageType) => new DamageTypeCombo(damageType, DamageTypeExtended.Generic, DamageSource.NoneSpecified);
        public static DamageTypeCombo operator |(DamageTypeCombo a, DamageType b) { a.damageType |= b; return a; }
        public static DamageTypeCombo operator |(DamageTypeCombo a, DamageTypeExtended b) { a.damageTypeExtended |= b; return a; }
        public static DamageTypeCombo operator |(DamageTypeCombo a, DamageSource b) { a.damageSource |= b; return a; }
        public static bool operator ==(DamageTypeCombo a, DamageTypeCombo b) => a.damageType == b.damageType && a.damageTypeExtended == b.damageTypeExtended && a.damageSource == b.damageSource && a.moddedDamageTypes == b.moddedDamageTypes;
        public static bool operator !=(DamageTypeCombo a, DamageTypeCombo b) => !(a == b);
        public override bool Equals(object o) => o is DamageTypeCombo c && this == c;
        public override int GetHashCode() => HashCode.Combine(damageType, damageTypeExtended, damageSource, moddedDamageTypes);
    }

    public class DamageInfo
    {
        public float damage;
        public bool crit;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public Vector3 force;
        public bool rejected;
        public ProcChainMask procChainMask;
        public float procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public DotController.DotIndex dotIndex = DotController.DotIndex.None;
        public bool canRejectForce = true;
    }

    public class DamageReport
    {
        public DamageInfo damageInfo;
        public HealthComponent victim;
        public CharacterBody victimBody;
        public CharacterMaster victimMaster;
        public TeamIndex victimTeamIndex;
        public GameObject attacker;
        public CharacterBody attackerBody;
        public CharacterMaster attackerMaster;
        public TeamIndex attackerTeamIndex;
        public float damageDealt;
        public DotController.DotIndex dotType = DotController.DotIndex.None;
        public bool isFallDamage;

        public DamageReport() { }
        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt, float combinedHealthBeforeDamage)
        {
            // combinedHealthBeforeDamage is dropped here, while the game's report keeps it on the
            // report.
            this.damageInfo = damageInfo;
            this.victim = victim;
            this.damageDealt = damageDealt;
            victimBody = victim ? victim.body : null;
            victimMaster = victimBody ? victimBody.master : null;
            victimTeamIndex = victimBody && victimBody.teamComponent ? victimBody.teamComponent.teamIndex : TeamIndex.None;
            attacker = damageInfo.attacker;
            attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
            attackerMaster = attackerBody ? attackerBody.master : null;
            attackerTeamIndex = attacker ? TeamComponent.GetObjectTeam(attacker) : TeamIndex.None;
            dotType = damageInfo.dotIndex;
        }
    }

    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }
}
