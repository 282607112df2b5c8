// Stand-in for R2API's DamageAPI: reserved modded damage types ride in DamageTypeCombo.moddedDamageTypes, so
// they pass from an attack (BlastAttack, BulletAttack, a projectile's damage type) to the DamageInfo it makes.
using System;
using RoR2;

namespace R2API
{
    public static class DamageAPI
    {
        public enum ModdedDamageType { }

        static int reserved;

        /// <summary>A new modded damage type (at most 64).</summary>
        public static ModdedDamageType ReserveDamageType()
        {
            // The cap of 64 comes from keeping types as bits of one ulong; R2API has no such
            // limit.
            if (reserved >= 64) throw new InvalidOperationException("No more modded damage types in the stand-in.");
            return (ModdedDamageType)reserved++;
        }

        static ulong Bit(ModdedDamageType moddedDamageType) => 1UL << (int)moddedDamageType;

        public static void AddModdedDamageType(ref DamageTypeCombo damageType, ModdedDamageType moddedDamageType) => damageType.moddedDamageTypes |= Bit(moddedDamageType);
        public static void RemoveModdedDamageType(ref DamageTypeCombo damageType, ModdedDamageType moddedDamageType) => damageType.moddedDamageTypes &= ~Bit(moddedDamageType);
        public static bool HasModdedDamageType(ref DamageTypeCombo damageType, ModdedDamageType moddedDamageType) => (damageType.moddedDamageTypes & Bit(moddedDamageType)) != 0;

        public static void AddModdedDamageType(this DamageInfo damageInfo, ModdedDamageType moddedDamageType) => AddModdedDamageType(ref damageInfo.damageType, moddedDamageType);
        public static void AddModdedDamageType(this BlastAttack blastAttack, ModdedDamageType moddedDamageType) => AddModdedDamageType(ref blastAttack.damageType, moddedDamageType);
        public static void AddModdedDamageType(this BulletAttack bulletAttack, ModdedDamageType moddedDamageType) => AddModdedDamageType(ref bulletAttack.damageType, moddedDamageType);

        public static bool HasModdedDamageType(this DamageInfo damageInfo, ModdedDamageType moddedDamageType) => HasModdedDamageType(ref damageInfo.damageType, moddedDamageType);
        public static bool HasModdedDamageType(this BlastAttack blastAttack, ModdedDamageType moddedDamageType) => HasModdedDamageType(ref blastAttack.damageType, moddedDamageType);
        public static bool HasModdedDamageType(this BulletAttack bulletAttack, ModdedDamageType moddedDamageType) => HasModdedDamageType(ref bulletAttack.damageType, moddedDamageType);
    }
}
