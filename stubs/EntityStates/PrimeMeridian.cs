// Stand-in for EntityStates.PrimeMeridian's lunar-gaze laser states on the colossus head: the charge
// counts chargingStopwatch up to duration, then the fire state aims lasers at the targets it finds,
// fires at fireFrequency until duration, winds down for windDownDuration retracting the lasers, and
// ends.
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;

namespace EntityStates.PrimeMeridian
{
    public class LunarGazeLaserCharge : BaseState
    {
        public static float duration = 3f;
        public static string chargeSoundString = "";
        public float chargingStopwatch;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            chargingStopwatch = 0f;
            Util.PlaySound(chargeSoundString, gameObject);
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            chargingStopwatch += GetDeltaTime();
            if (chargingStopwatch >= duration && isAuthority) outer.SetNextState(NextFireState());
        }

        public virtual EntityState NextFireState() => new LunarGazeLaserFire();

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    /// <summary>The charge of the stronger gaze.</summary>
    public class LunarGazeLaserChargePlus : LunarGazeLaserCharge
    {
        public override EntityState NextFireState() => new LunarGazeLaserFirePlus();
    }

    public class LunarGazeLaserFire : BaseState
    {
        public string playAttackSoundString = "";
        public string playLoopSoundString = "";
        public string stopLoopSoundString = "";
        public GameObject meridianStatueHeadObject;
        public Transform meridianStatueHeadTransform;
        public Color currentEyeColor;
        public Color currentEyeEmissionColor;
        public Transform muzzleTransform;
        public Transform laserTargetStartTransform;
        public Ray aimRay;
        public BullseyeSearch enemyFinder;
        public float maxDistance = 1000f;
        public float lockOnAngle = 180f;
        public float lockOnDelayDuration = 1f;
        public float stopwatch;
        public float duration = 8f;
        public float fireStopwatch;
        public float fireFrequency = 5f;
        public bool isWindingDown;
        public float windDownDuration = 1f;
        public float windDownStopwatch;
        public float lunarRuinProcChancePerBullet = 10f;
        public float minSpread;
        public float maxSpread;
        public float force = 100f;
        public float damageCoefficient = 0.5f;
        public GameObject burstEffectPrefab;
        /// <summary>The damaging beam (the game's state configuration gives it): a line ending in "LaserEnd".</summary>
        public GameObject laserPrefab = (GameObject)StandIn.Catalogue.Load(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Titan.LaserTitanGold_prefab);
        public GameObject hitEffectPrefab;
        public GameObject effectPrefab;
        /// <summary>The hurt boxes the lasers point at.</summary>
        public HurtBox[] targets = new HurtBox[0];

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            meridianStatueHeadObject = gameObject;
            meridianStatueHeadTransform = transform;
            ChildLocator locator = meridianStatueHeadTransform.GetComponent<ChildLocator>();
            muzzleTransform = locator ? locator.FindChild("HeadMuzzleLaser") : null;
            if (!muzzleTransform) muzzleTransform = transform;
            if (MeridianEventTriggerInteraction.instance) laserTargetStartTransform = MeridianEventTriggerInteraction.instance.arenaCenter;
            aimRay = GetAimRay();
            Util.PlaySound(playAttackSoundString, gameObject);
            Util.PlaySound(playLoopSoundString, gameObject);
            UpdateTargettingLasers();
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            float dt = GetDeltaTime();
            if (!isWindingDown)
            {
                stopwatch += dt;
                fireStopwatch += dt;
                UpdateTargettingLasers();
                if (fireStopwatch > 1f / fireFrequency)
                {
                    if (isAuthority) FireAtTargets();
                    fireStopwatch = 0f;
                }
                if (stopwatch >= duration) isWindingDown = true;
            }
            else
            {
                windDownStopwatch += dt;
                RetractLasers();
                if (windDownStopwatch >= windDownDuration && isAuthority) outer.SetNextStateToMain();
            }
        }

        /// <summary>Finds the enemies in sight from the head and keeps them as the targets.</summary>
        public void UpdateTargettingLasers() => StandIn.Hooks.Chain<On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_UpdateTargettingLasers>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_UpdateTargettingLasers()
        {
            // In this stub no laser objects are made or aimed here: each call builds a fresh
            // BullseyeSearch from the muzzle along the last aim direction and only refreshes
            // targets, so laserPrefab goes unused.
            aimRay = new Ray(muzzleTransform ? muzzleTransform.position : transform.position, aimRay.direction);
            enemyFinder = new BullseyeSearch
            {
                viewer = characterBody,
                searchOrigin = aimRay.origin,
                searchDirection = aimRay.direction,
                maxDistanceFilter = maxDistance,
                maxAngleFilter = lockOnAngle,
                teamMaskFilter = TeamMask.allButNeutral,
                sortMode = BullseyeSearch.SortMode.Angle,
                filterByLoS = false,
            };
            if (teamComponent) enemyFinder.teamMaskFilter.RemoveTeam(teamComponent.teamIndex);
            enemyFinder.RefreshCandidates();
            targets = enemyFinder.GetResults().ToArray();
        }

        /// <summary>Draws the lasers back to the muzzle over the wind-down.</summary>
        public void RetractLasers() => StandIn.Hooks.Chain<On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_RetractLasers>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_RetractLasers()
        {
            // In this stub nothing is drawn back over the wind-down: targets is only emptied once
            // windDownStopwatch reaches windDownDuration.
            if (windDownStopwatch >= windDownDuration) targets = new HurtBox[0];
        }

        /// <summary>One bullet from the muzzle at each target.</summary>
        public void FireAtTargets()
        {
            foreach (HurtBox target in targets)
            {
                if (!target) continue;
                Vector3 origin = muzzleTransform ? muzzleTransform.position : transform.position;
                new BulletAttack
                {
                    owner = gameObject,
                    weapon = gameObject,
                    origin = origin,
                    aimVector = (target.transform.position - origin).normalized,
                    minSpread = minSpread,
                    maxSpread = maxSpread,
                    bulletCount = 1U,
                    damage = damageStat * damageCoefficient,
                    force = force,
                    procCoefficient = 1f,
                    hitEffectPrefab = hitEffectPrefab,
                    maxDistance = maxDistance,
                }.Fire();
            }
        }

        public override void OnExit() => StandIn.Hooks.Chain<On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_OnExit>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnExit()
        {
            Util.PlaySound(stopLoopSoundString, gameObject);
            targets = new HurtBox[0];
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    /// <summary>The stronger gaze: the same state, longer.</summary>
    public class LunarGazeLaserFirePlus : LunarGazeLaserFire
    {
        public LunarGazeLaserFirePlus() { duration = 12f; }
    }
}

namespace On.EntityStates.PrimeMeridian
{
    public static class LunarGazeLaserCharge
    {
        public delegate void orig_OnEnter(global::EntityStates.PrimeMeridian.LunarGazeLaserCharge self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.PrimeMeridian.LunarGazeLaserCharge self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.PrimeMeridian.LunarGazeLaserCharge self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.PrimeMeridian.LunarGazeLaserCharge self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
    }

    public static class LunarGazeLaserFire
    {
        public delegate void orig_OnEnter(global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
        public delegate void orig_OnExit(global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public static event hook_OnExit OnExit { add => StandIn.Hooks.Add<orig_OnExit>(value); remove => StandIn.Hooks.Remove<orig_OnExit>(value); }
        public delegate void orig_UpdateTargettingLasers(global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public delegate void hook_UpdateTargettingLasers(orig_UpdateTargettingLasers orig, global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public static event hook_UpdateTargettingLasers UpdateTargettingLasers { add => StandIn.Hooks.Add<orig_UpdateTargettingLasers>(value); remove => StandIn.Hooks.Remove<orig_UpdateTargettingLasers>(value); }
        public delegate void orig_RetractLasers(global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public delegate void hook_RetractLasers(orig_RetractLasers orig, global::EntityStates.PrimeMeridian.LunarGazeLaserFire self);
        public static event hook_RetractLasers RetractLasers { add => StandIn.Hooks.Add<orig_RetractLasers>(value); remove => StandIn.Hooks.Remove<orig_RetractLasers>(value); }
    }
}
