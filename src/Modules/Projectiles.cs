/*
 * Builds the mod's projectile prefabs by cloning two game prefabs that are loaded when the class
 * initializes. A rock projectile becomes the silent auriBeam, and a devastator projectile becomes
 * two sets of orbiting orbs. RegisterProjectiles runs from ContentPacks.Initialize and gathers the
 * results into projectilePrefabs, which ContentPacks.LoadStaticContentAsync reads later. Orb
 * count, speed and lifetime come from Configs, so Configs must be set before registration.
 */
using Mono.Cecil.Cil;
using R2API;
using RoR2.Projectile;
using RoR2BepInExPack;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

using GameAssetPathsBetter = RoR2BepInExPack.GameAssetPathsBetter;
using RoR2.Orbs;

namespace StormboundFalseSon.Modules
{
    public static class Projectiles
    {
        /// <summary>
        /// WaitForCompletion blocks until the asset has loaded, so this load happens synchronously
        /// when the class's static fields are initialized.
        /// </summary>
        public static GameObject baseBeam = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_Base_Titan.TitanRockProjectile_prefab).WaitForCompletion();
        internal static GameObject auriBeam;

        public static GameObject baseOrb = Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.PrimeDevastatorProjectile_prefab).WaitForCompletion();

        /// <summary>
        /// Entry i holds orb i+1 of the first set, and fsOrbList2 holds the second set in the same
        /// order. Running CreateDevastatorProjectiles again overwrites entries by index instead of
        /// appending.
        /// </summary>
        internal static List<GameObject> fsOrbList = new List<GameObject>();
        internal static List<GameObject> fsOrbList2 = new List<GameObject>();

        /// <summary>
        /// Only RegisterProjectiles fills this list. ContentPacks turns it into an array during
        /// static content loading, so it must be complete by then.
        /// </summary>
        internal static List<GameObject> projectilePrefabs = new List<GameObject>();

        internal static void RegisterProjectiles()
        {
            CreateAurelioniteBeam();
            projectilePrefabs.Add(auriBeam);

            CreateDevastatorProjectiles();
            // Only the first orb set goes into projectilePrefabs here. The fsThunderOrb set stays
            // in fsOrbList2.
            for (int i = 0; i < fsOrbList.Count; i++)
            {
                projectilePrefabs.Add(fsOrbList[i]);
            }
        }

        /// <summary>
        /// Builds two sets of Configs.devastatorOrbCount clones each. Both sets get the same
        /// settings except for name and starting angle: 340 degrees for the first set and 160 for
        /// the second, which puts the sets half a turn apart. The orbiter, timer, damage and
        /// explosion components are fetched and added if missing.
        /// </summary>
        private static void CreateDevastatorProjectiles()
        {
            for (int i = 0; i < Configs.devastatorOrbCount; i++)
            {
                string orbName = string.Format("fsOrb{0}", i + 1);
                GameObject newOrb = PrefabAPI.InstantiateClone(baseOrb, orbName);
                // Appends when the list has no slot i yet and otherwise replaces the old clone. If
                // an earlier run used a larger count, the list keeps its extra entries.
                if(!(fsOrbList.Count > i))
                {
                    fsOrbList.Add(newOrb);
                } else
                {
                    fsOrbList[i] = newOrb;
                }
                ProjectileOwnerOrbiter orbOwner = fsOrbList[i].GetComponent<ProjectileOwnerOrbiter>();
                if (orbOwner == null)
                {
                    orbOwner = fsOrbList[i].AddComponent<ProjectileOwnerOrbiter>();
                }
                // Radius grows with the orb index while the first term shrinks. With 5 orbs,
                // ringSpacing is 13, and orb 1 gets 5/1 + 13 = 18, orb 2 gets 2.5 + 26 = 28.5, orb 5
                // gets 1 + 65 = 66. The last orb always ends at 1 + 65 = 66 whatever the count,
                // and a count of zero skips the loop before dividing.
                float ringSpacing = 65f / Configs.devastatorOrbCount;
                float radius = (float)Configs.devastatorOrbCount / (i + 1);
                orbOwner.radius = radius + (ringSpacing * (i + 1));
                orbOwner.offset.y = 2f;
                orbOwner.initialDegreesFromOwnerForward = 340f;
                // devastatorOrbSpeed is the number of seconds per full turn. A value of 4 gives 90
                // degrees per second, and larger values orbit more slowly. A value of 0 gives
                // infinity through float division rather than an error.
                orbOwner.degreesPerSecond = 360f / Configs.devastatorOrbSpeed;
                var destroyTimer = fsOrbList[i].GetComponent<RoR2.DestroyOnTimer>();
                if(destroyTimer == null)
                {
                    destroyTimer = fsOrbList[i].AddComponent<RoR2.DestroyOnTimer>();
                }
                destroyTimer.duration = Configs.devastatorOrbDuration;
                var projDamage = fsOrbList[i].GetComponent<ProjectileDamage>();
                if (projDamage == null)
                {
                    projDamage = fsOrbList[i].AddComponent<ProjectileDamage>();
                }
                // The damage type is copied out, tagged through the ref parameter and written
                // back. This adds the modded crystal type alongside whatever type the base prefab
                // already carries.
                var moddedDMGType = projDamage.damageType;
                DamageAPI.AddModdedDamageType(ref moddedDMGType, DamageTypes.stormboundDevastatorCrystal);
                projDamage.damageType = moddedDMGType;
                var projImpactExplosion = fsOrbList[i].GetComponent<ProjectileImpactExplosion>();
                if (projImpactExplosion == null)
                {
                    projImpactExplosion = fsOrbList[i].AddComponent<ProjectileImpactExplosion>();
                }
                projImpactExplosion.blastRadius = 2.5f;
                var sphereCollider = fsOrbList[i].GetComponent<SphereCollider>();
                // Only an existing collider is resized; none is added if the clone lacks one.
                if(sphereCollider != null)
                {
                    sphereCollider.radius = 2.25f;
                }
                // AddComponent runs every time, so each clone gets its own new cyan light.
                var light = fsOrbList[i].AddComponent<Light>();
                light.color = Color.cyan;
                light.bounceIntensity = 0.5f;
                light.intensity = 12f;
                light.range = 15f;
            }
            // Same setup as the loop above, producing fsThunderOrb clones in fsOrbList2. The
            // shared radius formula puts orb i of both sets on the same ring.
            for (int i = 0; i < Configs.devastatorOrbCount; i++)
            {
                string orbName = string.Format("fsThunderOrb{0}", i + 1);
                GameObject newOrb = PrefabAPI.InstantiateClone(baseOrb, orbName);
                if (!(fsOrbList2.Count > i))
                {
                    fsOrbList2.Add(newOrb);
                }
                else
                {
                    fsOrbList2[i] = newOrb;
                }
                ProjectileOwnerOrbiter orbOwner = fsOrbList2[i].GetComponent<ProjectileOwnerOrbiter>();
                if (orbOwner == null)
                {
                    orbOwner = fsOrbList2[i].AddComponent<ProjectileOwnerOrbiter>();
                }
                float ringSpacing = 65f / Configs.devastatorOrbCount;
                float radius = (float)Configs.devastatorOrbCount / (i + 1);
                orbOwner.radius = radius + (ringSpacing * (i + 1));
                orbOwner.offset.y = 2f;
                // 160 is 180 degrees from the first set's 340, so matching orbs start on opposite
                // sides of the owner's forward direction.
                orbOwner.initialDegreesFromOwnerForward = 160f;
                orbOwner.degreesPerSecond = 360f / Configs.devastatorOrbSpeed;
                var destroyTimer = fsOrbList2[i].GetComponent<RoR2.DestroyOnTimer>();
                if (destroyTimer == null)
                {
                    destroyTimer = fsOrbList2[i].AddComponent<RoR2.DestroyOnTimer>();
                }
                destroyTimer.duration = Configs.devastatorOrbDuration;
                var projDamage = fsOrbList2[i].GetComponent<ProjectileDamage>();
                if (projDamage == null)
                {
                    projDamage = fsOrbList2[i].AddComponent<ProjectileDamage>();
                }
                var moddedDMGType = projDamage.damageType;
                DamageAPI.AddModdedDamageType(ref moddedDMGType, DamageTypes.stormboundDevastatorCrystal);
                projDamage.damageType = moddedDMGType;
                var projImpactExplosion = fsOrbList2[i].GetComponent<ProjectileImpactExplosion>();
                if (projImpactExplosion == null)
                {
                    projImpactExplosion = fsOrbList2[i].AddComponent<ProjectileImpactExplosion>();
                }
                projImpactExplosion.blastRadius = 2.5f;
                var sphereCollider = fsOrbList2[i].GetComponent<SphereCollider>();
                if (sphereCollider != null)
                {
                    sphereCollider.radius = 2.25f;
                }
                var light = fsOrbList2[i].AddComponent<Light>();
                light.color = Color.cyan;
                light.bounceIntensity = 0.5f;
                light.intensity = 12f;
                light.range = 15f;
            }
            if (Configs.devastatorOrbCount > fsOrbList.Count)
            {
                Log.Warning("Orb List size is " + fsOrbList.Count + ", intended size was " + Configs.devastatorOrbCount + ". Readjusting intended size.");
                Configs.devastatorOrbCount = fsOrbList.Count;
            }
        }

        /// <summary>
        /// Turns a clone of the rock projectile into auriBeam. It ensures a Rigidbody, sets the
        /// impact explosion to a 1.5 radius and a 3 second lifetime with no effect or expiry sound,
        /// strips the target-finder and steering components, and mutes the controller.
        /// </summary>
        private static void CreateAurelioniteBeam()
        {
            auriBeam = PrefabAPI.InstantiateClone(baseBeam, "auriBeam");
            var rb = auriBeam.GetComponent<Rigidbody>();
            if (!rb)
            {
                rb = auriBeam.AddComponent<Rigidbody>();
            }
            if (auriBeam.TryGetComponent<ProjectileImpactExplosion>(out var impact))
            {
                impact.blastRadius = 1.5f;
                impact.explosionEffect = null;
                impact.lifetimeExpiredSound = null;
                impact.lifetime = 3f;
            }
            if(auriBeam.TryGetComponent<ProjectileDirectionalTargetFinder>(out var targetFinder))
            {
                // DestroyImmediate removes the component at once, whereas Destroy would wait until
                // after the current frame's update and leave it on the prefab.
                UnityEngine.Object.DestroyImmediate(targetFinder);
            }
            if(auriBeam.TryGetComponent<ProjectileSteerTowardTarget>(out var steerTowardTarget))
            {
                UnityEngine.Object.DestroyImmediate(steerTowardTarget);
            }
            // Nothing adds a ProjectileController if one is missing, so the base prefab must
            // already have one.
            var pc = auriBeam.GetComponent<ProjectileController>();
            // The controller is pointed at the Rigidbody found or added above, and gravity is
            // turned off on it.
            pc.rigidbody = rb;
            pc.rigidbody.useGravity = false;
            pc.rigidbody.mass = 1f;
            pc.procCoefficient = 0.8f;

            pc.startSound = "";
            pc.shouldPlaySounds = false;
        }

        /// <summary>
        /// Resets an impact explosion to a plain baseline: a single blast of radius 1 with full
        /// damage and proc coefficients, no children or falloff, destroyed on hitting an enemy or
        /// the world, and generic damage from the primary source. The object must carry a
        /// ProjectileDamage, because the GetComponent result is used unchecked.
        /// </summary>
        private static void InitializeImpactExplosion(ProjectileImpactExplosion projectileImpactExplosion)
        {
            projectileImpactExplosion.blastDamageCoefficient = 1f;
            projectileImpactExplosion.blastProcCoefficient = 1f;
            projectileImpactExplosion.blastRadius = 1f;
            projectileImpactExplosion.bonusBlastForce = Vector3.zero;
            projectileImpactExplosion.childrenCount = 0;
            projectileImpactExplosion.childrenDamageCoefficient = 0f;
            projectileImpactExplosion.childrenProjectilePrefab = null;
            projectileImpactExplosion.destroyOnEnemy = true;
            projectileImpactExplosion.destroyOnWorld = true;
            projectileImpactExplosion.detonateOnEnemy = true;
            projectileImpactExplosion.impactOnWorld = true;
            projectileImpactExplosion.falloffModel = RoR2.BlastAttack.FalloffModel.None;
            projectileImpactExplosion.fireChildren = false;
            projectileImpactExplosion.lifetime = 0f;
            projectileImpactExplosion.lifetimeAfterImpact = 0f;
            projectileImpactExplosion.lifetimeRandomOffset = 0f;
            projectileImpactExplosion.offsetForLifetimeExpiredSound = 0f;
            projectileImpactExplosion.timerAfterImpact = false;
            projectileImpactExplosion.GetComponent<ProjectileDamage>().damageType = new RoR2.DamageTypeCombo(RoR2.DamageType.Generic, RoR2.DamageTypeExtended.Generic,
                RoR2.DamageSource.Primary);
        }
    }
}
