// Stand-in for the monster states src/ hooks or reads: EntityStates.TitanMonster (spawn, fist, rock
// recharge, mega laser charge and fire, and their gold variants), EntityStates.GolemMonster.FireLaser
// and EntityStates.FalseSon.LaserFatherBurst (statics only).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace EntityStates.GolemMonster
{
    public class FireLaser : BaseState
    {
        public static GameObject effectPrefab;
        public static GameObject hitEffectPrefab;
        public static GameObject tracerEffectPrefab;
    }
}

namespace EntityStates.FalseSon
{
    public class LaserFatherBurst : BaseState
    {
        public static string attackSoundString = "";
    }
}

namespace EntityStates.TitanMonster
{
    public class SpawnState : BaseState
    {
        public static float duration = 3f;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.SpawnState.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Body", "Spawn");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    /// <summary>
    /// The fist from the ground: it tracks the target for trackingDuration, then PlacePredictedAttack()
    /// places a delayed blast where the target is; the state ends at entryDuration + exit.
    /// </summary>
    public class FireFist : BaseState
    {
        public static float entryDuration = 1.5f;
        public static float trackingDuration = 1f;
        public static float exitDuration = 1f;
        public static float fistDamageCoefficient = 2f;
        public static float fistRadius = 6f;
        public bool hasPlacedAttack;
        /// <summary>The delayed blasts placed so far: position and the time they go off.</summary>
        public List<(Vector3 position, float time)> placedBlasts = new List<(Vector3, float)>();

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Gesture, Override", "PrepFist");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!hasPlacedAttack && fixedAge >= trackingDuration)
            {
                hasPlacedAttack = true;
                PlacePredictedAttack();
            }
            if (fixedAge >= entryDuration + exitDuration && isAuthority) outer.SetNextStateToMain();
        }

        public virtual void PlacePredictedAttack()
        {
            if (!isAuthority) return;
            Vector3 position = transform.position;
            BaseAI ai = characterBody && characterBody.master ? characterBody.master.GetComponent<BaseAI>() : null;
            if (ai != null && ai.currentEnemy != null && ai.currentEnemy.gameObject) position = ai.currentEnemy.gameObject.transform.position;
            PlaceSingleDelayBlast(position, entryDuration - trackingDuration);
        }

        /// <summary>A blast at the position once the delay has passed.</summary>
        public void PlaceSingleDelayBlast(Vector3 position, float delay)
        {
            placedBlasts.Add((position, Time.time + delay));
            GameObject attacker = gameObject;
            TeamIndex team = TeamComponent.GetObjectTeam(attacker);
            float damage = damageStat * fistDamageCoefficient;
            // In this stub the fist is only a BlastAttack fired by StandIn.World.After once the
            // delay passes, setting just attacker, inflictor, team, damage, position and radius;
            // placedBlasts records each position with the time it goes off.
            StandIn.World.After(delay, () => new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                baseDamage = damage,
                position = position,
                radius = fistRadius,
            }.Fire());
        }
    }

    public class FireGoldFist : FireFist
    {
        public override void PlacePredictedAttack() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.FireGoldFist.orig_PlacePredictedAttack>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_PlacePredictedAttack() { base.PlacePredictedAttack(); }
    }

    /// <summary>Raises the rock that fires at enemies as it begins, charges, and ends after its duration.</summary>
    public class RechargeRocks : BaseState
    {
        public static float baseDuration = 3f;
        public static string attackSoundString = "";
        public static GameObject effectPrefab;
        public static GameObject rockControllerPrefab = RockControllerPrefab();
        public float duration;
        public float stopwatch;
        public GameObject chargeEffect;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.RechargeRocks.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            Util.PlaySound(attackSoundString, gameObject);
            PlayCrossfade("Body", "RechargeRocks", "RechargeRocks.playbackRate", duration, 0.2f);
            Transform muzzle = FindModelChild("LeftFist") ?? transform;
            if (effectPrefab)
            {
                chargeEffect = Object.Instantiate(effectPrefab, muzzle.position, muzzle.rotation);
                chargeEffect.transform.parent = muzzle;
            }
            // The server raises the rocks as the state begins.
            if (UnityEngine.Networking.NetworkServer.active && rockControllerPrefab)
            {
                GameObject rocks = Object.Instantiate(rockControllerPrefab);
                rocks.GetComponent<TitanRockController>()?.SetOwner(gameObject);
                UnityEngine.Networking.NetworkServer.Spawn(rocks);
            }
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.RechargeRocks.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            stopwatch += GetDeltaTime();
            if (stopwatch >= duration && isAuthority) outer.SetNextStateToMain();
        }

        /// <summary>The networked rock controller the state raises (what the game's state configuration assigns).</summary>
        static GameObject RockControllerPrefab()
        {
            GameObject rock = GameObject.CreateTemplate("TitanRockController");
            rock.AddComponent<TitanRockController>();
            rock.AddComponent<UnityEngine.Networking.NetworkIdentity>();
            return rock;
        }

        public override void OnExit() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.RechargeRocks.orig_OnExit>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnExit()
        {
            if (chargeEffect) Destroy(chargeEffect);
            base.OnExit();
        }
    }

    /// <summary>
    /// Charges the eye laser: a laser effect from the muzzle follows the locked-on target, flashing
    /// near the end; after duration the fire state follows.
    /// </summary>
    public class ChargeMegaLaser : BaseState
    {
        public static float baseDuration = 3f;
        public static float laserMaxWidth = 0.2f;
        public static float lockOnAngle = 15f;
        public static float maxDistance = 1000f;
        public static GameObject laserPrefab;
        public float duration;
        public GameObject laserEffect;
        public LineRenderer laserLineComponent;
        public BullseyeSearch enemyFinder;
        public HurtBox lockedOnHurtBox;
        public float flashTimer;
        public bool laserOn = true;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.ChargeMegaLaser.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            Transform muzzle = FindModelChild("MuzzleLaser") ?? transform;
            // With no laserPrefab this stub makes an empty object and adds a LineRenderer, so
            // Update still has a line to place and widen.
            laserEffect = laserPrefab ? Object.Instantiate(laserPrefab, muzzle.position, muzzle.rotation) : new GameObject("LaserEffect");
            laserEffect.transform.parent = muzzle;
            laserLineComponent = laserEffect.GetComponent<LineRenderer>() ?? laserEffect.AddComponent<LineRenderer>();
            Ray aimRay = GetAimRay();
            enemyFinder = new BullseyeSearch
            {
                viewer = characterBody,
                searchOrigin = aimRay.origin,
                searchDirection = aimRay.direction,
                maxDistanceFilter = maxDistance,
                maxAngleFilter = lockOnAngle,
                teamMaskFilter = TeamMask.allButNeutral,
                sortMode = BullseyeSearch.SortMode.Angle,
            };
            if (teamComponent) enemyFinder.teamMaskFilter.RemoveTeam(teamComponent.teamIndex);
            PlayAnimation("Gesture, Additive", "ChargeMegaLaser");
        }

        public override void Update() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.ChargeMegaLaser.orig_Update>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Update()
        {
            base.Update();
            if (!laserEffect || !laserLineComponent) return;
            Ray aimRay = GetAimRay();
            enemyFinder.searchOrigin = aimRay.origin;
            enemyFinder.searchDirection = aimRay.direction;
            enemyFinder.RefreshCandidates();
            lockedOnHurtBox = enemyFinder.GetResults().FirstOrDefault();
            if (lockedOnHurtBox) aimRay.direction = lockedOnHurtBox.transform.position - aimRay.origin;
            Vector3 start = laserEffect.transform.parent.position;
            Vector3 end = aimRay.origin + aimRay.direction * maxDistance;
            if (Physics.Raycast(aimRay, out RaycastHit hit, maxDistance, LayerIndex.world.mask)) end = hit.point;
            laserLineComponent.SetPosition(0, start);
            laserLineComponent.SetPosition(1, end);
            float width = laserMaxWidth * Mathf.Clamp01(age / duration);
            if (duration - age <= 0.5f)
            {
                flashTimer -= Time.deltaTime;
                if (flashTimer <= 0f)
                {
                    laserOn = !laserOn;
                    flashTimer = 1f / 30f;
                }
                width *= laserOn ? 1f : 0f;
            }
            laserLineComponent.startWidth = width;
            laserLineComponent.endWidth = width;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextState(NextFireState());
        }

        public virtual EntityState NextFireState() => new FireMegaLaser();

        public override void OnExit() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.ChargeMegaLaser.orig_OnExit>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnExit()
        {
            if (laserEffect) Destroy(laserEffect);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
    }

    public class ChargeGoldMegaLaser : ChargeMegaLaser
    {
        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.ChargeGoldMegaLaser.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate() { base.FixedUpdate(); }

        public override EntityState NextFireState() => new FireGoldMegaLaser();
    }

    /// <summary>Fires the eye laser along the aim: a bullet every 1/fireFrequency until duration, then main.</summary>
    public class FireMegaLaser : BaseState
    {
        public static float maximumDuration = 3f;
        public static float fireFrequency = 8f;
        public static float damageCoefficient = 1f;
        public static float maxDistance = 1000f;
        public static GameObject hitEffectPrefab;
        public float duration;
        public Ray aimRay;
        public Transform modelTransform;
        public float stopwatch;
        public float fireStopwatch;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.FireMegaLaser.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            duration = maximumDuration;
            aimRay = GetAimRay();
            modelTransform = GetModelTransform();
            PlayAnimation("Gesture, Additive", "FireLaserLoop");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            float dt = GetDeltaTime();
            stopwatch += dt;
            fireStopwatch += dt;
            aimRay = GetAimRay();
            if (fireStopwatch >= 1f / fireFrequency)
            {
                fireStopwatch -= 1f / fireFrequency;
                if (isAuthority)
                    new BulletAttack
                    {
                        owner = gameObject,
                        weapon = gameObject,
                        origin = aimRay.origin,
                        aimVector = aimRay.direction,
                        bulletCount = 1U,
                        damage = damageStat * damageCoefficient / fireFrequency,
                        procCoefficient = 1f / fireFrequency,
                        hitEffectPrefab = hitEffectPrefab,
                        maxDistance = maxDistance,
                    }.Fire();
            }
            if (stopwatch >= duration && isAuthority) outer.SetNextStateToMain();
        }

        public override void OnExit() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.FireMegaLaser.orig_OnExit>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnExit() { base.OnExit(); }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
    }

    public class FireGoldMegaLaser : FireMegaLaser
    {
        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.TitanMonster.FireGoldMegaLaser.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate() { base.FixedUpdate(); }
    }
}

namespace On.EntityStates.TitanMonster
{
    public static class SpawnState
    {
        public delegate void orig_OnEnter(global::EntityStates.TitanMonster.SpawnState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.TitanMonster.SpawnState self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class FireGoldFist
    {
        public delegate void orig_PlacePredictedAttack(global::EntityStates.TitanMonster.FireGoldFist self);
        public delegate void hook_PlacePredictedAttack(orig_PlacePredictedAttack orig, global::EntityStates.TitanMonster.FireGoldFist self);
        public static event hook_PlacePredictedAttack PlacePredictedAttack { add => StandIn.Hooks.Add<orig_PlacePredictedAttack>(value); remove => StandIn.Hooks.Remove<orig_PlacePredictedAttack>(value); }
    }

    public static class RechargeRocks
    {
        public delegate void orig_OnEnter(global::EntityStates.TitanMonster.RechargeRocks self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.TitanMonster.RechargeRocks self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.TitanMonster.RechargeRocks self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.TitanMonster.RechargeRocks self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
        public delegate void orig_OnExit(global::EntityStates.TitanMonster.RechargeRocks self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.TitanMonster.RechargeRocks self);
        public static event hook_OnExit OnExit { add => StandIn.Hooks.Add<orig_OnExit>(value); remove => StandIn.Hooks.Remove<orig_OnExit>(value); }
    }

    public static class ChargeMegaLaser
    {
        public delegate void orig_OnEnter(global::EntityStates.TitanMonster.ChargeMegaLaser self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.TitanMonster.ChargeMegaLaser self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_Update(global::EntityStates.TitanMonster.ChargeMegaLaser self);
        public delegate void hook_Update(orig_Update orig, global::EntityStates.TitanMonster.ChargeMegaLaser self);
        public static event hook_Update Update { add => StandIn.Hooks.Add<orig_Update>(value); remove => StandIn.Hooks.Remove<orig_Update>(value); }
        public delegate void orig_OnExit(global::EntityStates.TitanMonster.ChargeMegaLaser self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.TitanMonster.ChargeMegaLaser self);
        public static event hook_OnExit OnExit { add => StandIn.Hooks.Add<orig_OnExit>(value); remove => StandIn.Hooks.Remove<orig_OnExit>(value); }
    }

    public static class ChargeGoldMegaLaser
    {
        public delegate void orig_FixedUpdate(global::EntityStates.TitanMonster.ChargeGoldMegaLaser self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.TitanMonster.ChargeGoldMegaLaser self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
    }

    public static class FireMegaLaser
    {
        public delegate void orig_OnEnter(global::EntityStates.TitanMonster.FireMegaLaser self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.TitanMonster.FireMegaLaser self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_OnExit(global::EntityStates.TitanMonster.FireMegaLaser self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.TitanMonster.FireMegaLaser self);
        public static event hook_OnExit OnExit { add => StandIn.Hooks.Add<orig_OnExit>(value); remove => StandIn.Hooks.Remove<orig_OnExit>(value); }
    }

    public static class FireGoldMegaLaser
    {
        public delegate void orig_FixedUpdate(global::EntityStates.TitanMonster.FireGoldMegaLaser self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.TitanMonster.FireGoldMegaLaser self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
    }
}
