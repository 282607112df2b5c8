/*
 * Reserves eight modded damage types through R2API as static fields, each a distinct tag that
 * damage info can carry and other code can test for.
 */
using R2API;

namespace StormboundFalseSon.Modules
{
    public static class DamageTypes
    {
        /// <summary>
        /// Each reservation runs in the static field initializers when the class is initialized, so
        /// every value is fixed for the session and differs from the others.
        /// </summary>
        public static DamageAPI.ModdedDamageType stormboundLightning = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType stormboundLunarRuin = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType stormboundLaser = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType aurelioniteLaser = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType stormboundLaserTargeting = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType stormboundLaserCrystal = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType stormboundDevastatorCrystal = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType stormboundEyeOfTheStormImmunity = DamageAPI.ReserveDamageType();
    }
}
