// Stand-in for RoR2.Projectile: the projectile manager (a live object made on first use) instantiates a
// projectile prefab and fills in owner, team, damage, crit and damage type; the projectile components move
// it (ProjectileSimple, ProjectileOwnerOrbiter) and explode it on the ground, an enemy or at the end of
// its lifetime (ProjectileImpactExplosion). Also PrimeDevastatorProjectileController (global namespace).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public GameObject target;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public bool useSpeedOverride;
        public float speedOverride;
        public DamageTypeCombo? damageTypeOverride;
    }

    public class ProjectileManager : MonoBehaviour
    {
        static ProjectileManager current;

        /// <summary>The scene's projectile manager; one is made (a live object) when there is none.</summary>
        public static ProjectileManager instance
        {
            // The stub creates a plain manager object on first access when none exists. In the
            // game, the manager sets this instance in its own Awake, and the getter never creates
            // one.
            get
            {
                if (!current) current = new GameObject("ProjectileManager").AddComponent<ProjectileManager>();
                return current;
            }
        }

        /// <summary>Every projectile fired, with all its arguments, and the objects made for them.</summary>
        public readonly List<FireProjectileInfo> firedProjectiles = new List<FireProjectileInfo>();
        public readonly List<GameObject> firedObjects = new List<GameObject>();

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f, DamageTypeCombo? damageType = null)
        {
            FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = prefab, position = position, rotation = rotation, owner = owner, damage = damage, force = force, crit = crit,
                damageColorIndex = damageColorIndex, target = target, useSpeedOverride = speedOverride != -1f, speedOverride = speedOverride,
                damageTypeOverride = damageType
            });
        }

        public void FireProjectileWithoutDamageType(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f)
        {
            FireProjectile(prefab, position, rotation, owner, damage, force, crit, damageColorIndex, target, speedOverride, null);
        }

        /// <summary>
        /// The stub always fires as the server would, by instantiating locally on every call. The
        /// game's manager sends a fire message instead when the network server is not active.
        /// </summary>
        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            firedProjectiles.Add(fireProjectileInfo);
            GameObject prefab = fireProjectileInfo.projectilePrefab;
            if (!prefab) return;
            GameObject projectile = Instantiate(prefab, fireProjectileInfo.position, fireProjectileInfo.rotation);
            firedObjects.Add(projectile);

            TeamFilter teamFilter = projectile.GetComponent<TeamFilter>() ?? projectile.AddComponent<TeamFilter>();
            teamFilter.teamIndex = fireProjectileInfo.owner ? TeamComponent.GetObjectTeam(fireProjectileInfo.owner) : TeamIndex.Neutral;

            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            if (controller)
            {
                controller.owner = fireProjectileInfo.owner;
                controller.target = fireProjectileInfo.target;
                controller.procChainMask = fireProjectileInfo.procChainMask;
                controller.teamFilter = teamFilter;
            }
            ProjectileDamage projectileDamage = projectile.GetComponent<ProjectileDamage>();
            if (projectileDamage)
            {
                projectileDamage.damage = fireProjectileInfo.damage;
                projectileDamage.force = fireProjectileInfo.force;
                projectileDamage.crit = fireProjectileInfo.crit;
                projectileDamage.damageColorIndex = fireProjectileInfo.damageColorIndex;
                if (fireProjectileInfo.damageTypeOverride.HasValue) projectileDamage.damageType = fireProjectileInfo.damageTypeOverride.Value;
            }
            if (fireProjectileInfo.useSpeedOverride)
            {
                ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
                if (simple) simple.desiredForwardSpeed = fireProjectileInfo.speedOverride;
            }
            if (controller) controller.DispatchOnInitialized();
        }
    }

    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner;
        public GameObject target;
        public TeamFilter teamFilter;
        public ProcChainMask procChainMask;
        public float procCoefficient = 1f;
        public Rigidbody rigidbody;
        public string startSound;
        public bool shouldPlaySounds = true;

        /// <summary>Raised once the manager has filled in owner, team and damage.</summary>
        public event Action<ProjectileController> onInitialized;

        public void DispatchOnInitialized() => onInitialized?.Invoke(this);
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public bool crit;
        public float force;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
    }

    /// <summary>Flies forward at desiredForwardSpeed and is destroyed after lifetime (if above 0).</summary>
    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed;
        public float lifetime = 5f;
        public float stopwatch;

        /// <summary>
        /// The stub moves the transform directly each fixed step. The game's component sets a
        /// rigidbody velocity instead, so physics collisions play no part in this flight.
        /// </summary>
        public void FixedUpdate()
        {
            transform.position += transform.forward * (desiredForwardSpeed * Time.fixedDeltaTime);
            stopwatch += Time.fixedDeltaTime;
            if (lifetime > 0f && stopwatch >= lifetime) Destroy(gameObject);
        }
    }

    /// <summary>
    /// Explodes (a BlastAttack from the owner, then the explosion effect) on touching the ground or an enemy's
    /// hurt box, or when its lifetime (if above 0) runs out.
    /// </summary>
    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public float blastDamageCoefficient = 1f;
        public float blastProcCoefficient = 1f;
        public float blastRadius;
        public Vector3 bonusBlastForce;
        public BlastAttack.FalloffModel falloffModel;
        public GameObject explosionEffect;
        public UnityEngine.Object lifetimeExpiredSound;
        public float offsetForLifetimeExpiredSound;
        public float lifetime;
        public float lifetimeAfterImpact;
        public float lifetimeRandomOffset;
        public bool timerAfterImpact;
        public bool destroyOnEnemy = true;
        public bool destroyOnWorld;
        public bool detonateOnEnemy;
        public bool impactOnWorld = true;
        public bool fireChildren;
        public int childrenCount;
        public float childrenDamageCoefficient;
        public GameObject childrenProjectilePrefab;
        /// <summary>Distance within which an enemy hurt box counts as touched when there is no SphereCollider.</summary>
        public float contactRadius = 1f;
        public float stopwatch;
        public bool hasDetonated;

        /// <summary>
        /// Detonation here comes from polling: the plane y = 0 counts as the ground, and a sphere
        /// search finds enemies. The game's component reacts to collision impacts and reads the
        /// children, after-impact, on-enemy and on-world flags, random lifetime offset and lifetime
        /// sound. None of these fields are read by this stub.
        /// </summary>
        public void FixedUpdate()
        {
            if (hasDetonated) return;
            stopwatch += Time.fixedDeltaTime;
            if (lifetime > 0f && stopwatch >= lifetime) { Detonate(); return; }
            if (impactOnWorld && transform.position.y <= 0f) { Detonate(); return; }
            if (TouchesEnemy()) Detonate();
        }

        bool TouchesEnemy()
        {
            TeamFilter teamFilter = GetComponent<TeamFilter>();
            TeamIndex team = teamFilter ? teamFilter.teamIndex : TeamIndex.Neutral;
            SphereCollider sphere = GetComponent<SphereCollider>();
            var search = new SphereSearch();
            search.mask = LayerIndex.entityPrecise.mask;
            search.origin = transform.position;
            search.radius = sphere ? sphere.radius : contactRadius;
            foreach (HurtBox hurtBox in search.RefreshCandidates().GetHurtBoxes())
            {
                HealthComponent healthComponent = hurtBox ? hurtBox.healthComponent : null;
                if (!healthComponent || healthComponent.health <= 0f) continue;
                if (TeamComponent.GetObjectTeam(healthComponent.gameObject) == team) continue;
                return true;
            }
            return false;
        }

        public void Detonate()
        {
            if (hasDetonated) return;
            hasDetonated = true;
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
            TeamFilter teamFilter = GetComponent<TeamFilter>();
            if (blastRadius > 0f && projectileDamage)
            {
                var blastAttack = new BlastAttack();
                blastAttack.attacker = controller ? controller.owner : null;
                blastAttack.inflictor = gameObject;
                blastAttack.teamIndex = teamFilter ? teamFilter.teamIndex : TeamIndex.Neutral;
                blastAttack.baseDamage = projectileDamage.damage * blastDamageCoefficient;
                blastAttack.baseForce = projectileDamage.force;
                blastAttack.bonusForce = bonusBlastForce;
                blastAttack.radius = blastRadius;
                blastAttack.falloffModel = falloffModel;
                blastAttack.procCoefficient = blastProcCoefficient * (controller ? controller.procCoefficient : 1f);
                blastAttack.damageColorIndex = projectileDamage.damageColorIndex;
                blastAttack.damageType = projectileDamage.damageType;
                blastAttack.position = transform.position;
                blastAttack.Fire();
            }
            if (explosionEffect) EffectManager.SpawnEffect(explosionEffect, new EffectData { origin = transform.position, scale = blastRadius }, true);
            Destroy(gameObject);
        }
    }

    /// <summary>Circles the owner's transform (plus offset) at radius, turning degreesPerSecond.</summary>
    public class ProjectileOwnerOrbiter : MonoBehaviour
    {
        public Vector3 offset;
        public float radius;
        public float degreesPerSecond;
        public float initialDegreesFromOwnerForward;
        public Transform ownerTransform;
        public bool resetOnAcquireOwner = true;
        public float currentDegrees;
        public Vector3 startForward = Vector3.forward;

        public void Awake()
        {
            // Templates (prefabs) do not listen: only the live projectile acquires its owner.
            ProjectileController controller = GetComponent<ProjectileController>();
            if (controller && !gameObject.isTemplateObject) controller.onInitialized += AcquireOwner;
        }

        public void AcquireOwner(ProjectileController controller) => StandIn.Hooks.Chain<On.RoR2.Projectile.ProjectileOwnerOrbiter.orig_AcquireOwner>()(this, controller);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_AcquireOwner(ProjectileController controller)
        {
            ownerTransform = controller.owner ? controller.owner.transform : null;
            if (resetOnAcquireOwner)
            {
                resetOnAcquireOwner = false;
                ResetState();
            }
        }

        /// <summary>Starts the circle again at initialDegreesFromOwnerForward from the owner's forward.</summary>
        public void ResetState()
        {
            currentDegrees = initialDegreesFromOwnerForward;
            if (ownerTransform)
            {
                Vector3 forward = Vector3.ProjectOnPlane(ownerTransform.forward, Vector3.up);
                startForward = forward == Vector3.zero ? Vector3.forward : forward.normalized;
            }
            UpdatePosition();
        }

        public void FixedUpdate()
        {
            if (!ownerTransform) return;
            currentDegrees += degreesPerSecond * Time.fixedDeltaTime;
            UpdatePosition();
        }

        void UpdatePosition()
        {
            if (!ownerTransform) return;
            transform.position = ownerTransform.position + offset + Quaternion.AngleAxis(currentDegrees, Vector3.up) * (startForward * radius);
        }
    }

    /// <summary>Finds a target ahead of the projectile (the stand-in keeps only the component).</summary>
    public class ProjectileDirectionalTargetFinder : MonoBehaviour
    {
        public float lookRange = 20f;
        public float lookCone = 90f;
    }

    /// <summary>Turns the projectile toward its target (the stand-in keeps only the component).</summary>
    public class ProjectileSteerTowardTarget : MonoBehaviour
    {
        public float rotationSpeed = 90f;
    }
}

/// <summary>The Prime Devastator orb's own controller (visuals in the game; nothing the stand-in models).</summary>
public class PrimeDevastatorProjectileController : MonoBehaviour
{
    public void Start() => StandIn.Hooks.Chain<On.PrimeDevastatorProjectileController.orig_Start>()(this);
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void orig_Start() { }

    public void Update() => StandIn.Hooks.Chain<On.PrimeDevastatorProjectileController.orig_Update>()(this);
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void orig_Update() { }
}

namespace On.RoR2.Projectile
{
    public static class ProjectileOwnerOrbiter
    {
        public delegate void orig_AcquireOwner(global::RoR2.Projectile.ProjectileOwnerOrbiter self, global::RoR2.Projectile.ProjectileController controller);
        public delegate void hook_AcquireOwner(orig_AcquireOwner orig, global::RoR2.Projectile.ProjectileOwnerOrbiter self, global::RoR2.Projectile.ProjectileController controller);
        public static event hook_AcquireOwner AcquireOwner { add => global::StandIn.Hooks.Add<orig_AcquireOwner>(value); remove => global::StandIn.Hooks.Remove<orig_AcquireOwner>(value); }
    }
}

namespace On
{
    public static class PrimeDevastatorProjectileController
    {
        public delegate void orig_Start(global::PrimeDevastatorProjectileController self);
        public delegate void hook_Start(orig_Start orig, global::PrimeDevastatorProjectileController self);
        public static event hook_Start Start { add => global::StandIn.Hooks.Add<orig_Start>(value); remove => global::StandIn.Hooks.Remove<orig_Start>(value); }

        public delegate void orig_Update(global::PrimeDevastatorProjectileController self);
        public delegate void hook_Update(orig_Update orig, global::PrimeDevastatorProjectileController self);
        public static event hook_Update Update { add => global::StandIn.Hooks.Add<orig_Update>(value); remove => global::StandIn.Hooks.Remove<orig_Update>(value); }
    }
}
