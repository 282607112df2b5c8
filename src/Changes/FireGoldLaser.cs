/*
 * An entity state that fires one instant beam. On entry it sets a duration scaled by attack speed,
 * plays a sound and a muzzle flash, and casts a ray along laserDirection to find an impact point;
 * this part runs only on the authority. A blast is set off at that point with configured damage,
 * radius and force, and a zero-damage bullet draws the tracer out to it. FixedUpdate hands control
 * back to the main state once the duration has passed. laserDirection has to be set before the
 * state is entered, because OnEnter reads it at once.
 */
using EntityStates;
using EntityStates.FalseSon;
using R2API;
using RoR2;
using StormboundFalseSon.Changes;
using UnityEngine;
using UnityEngine.Networking;

namespace StormboundFalseSon.Changes
{
    public class FireGoldLaser : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            // The duration shrinks as attack speed rises. For example, 1.5 s at attack speed 2
            // gives 0.75 s. That value both ends the state and holds the aim timer.
            this.duration = FireGoldLaser.baseDuration / attackSpeedStat;
            this.modifiedAimRay = GetAimRay();
            // The origin comes from the normal aim ray, but the direction is replaced by
            // laserDirection, so the beam can point away from where the character aims.
            this.modifiedAimRay.direction = laserDirection;

            Animator modelAnimator = base.GetModelAnimator();
            Transform modelTransform = base.GetModelTransform();
            Util.PlaySound(attackSoundString, base.gameObject);
            string muzzleName = "MuzzleLaser";
            if (base.characterBody)
            {
                // Keeps the body turned toward its aim for the whole state.
                base.characterBody.SetAimTimer(this.duration);
            }

            if (FireGoldLaser.effectPrefab)
            {
                EffectManager.SimpleMuzzleFlash(FireGoldLaser.effectPrefab, base.gameObject, muzzleName, false);
            }
            // The raycast, blast and tracer run only on the authority, so each shot resolves once.
            if (base.isAuthority)
            {
                // range is the reach of the raycast; tracerLength is the length of the tracer,
                // which stays at full reach when nothing is hit.
                float range = 2000f;
                float tracerLength = 2000f;
                // The impact point defaults to the far end of the ray, which is used when the
                // raycast hits nothing.
                Vector3 point = this.modifiedAimRay.origin + this.modifiedAimRay.direction * range;
                RaycastHit raycastHit;
                if (Physics.Raycast(this.modifiedAimRay, out raycastHit, range, LayerIndex.CommonMasks.bullet))
                {
                    point = raycastHit.point;
                    tracerLength = raycastHit.distance;
                    // A hit closer than 10 units sets the tracer's reach back to the full 2000,
                    // while the blast still lands at the close hit point. For example, a hit at 4
                    // units gives a 2000-unit tracer.
                    if(tracerLength < 10f)
                    {
                        tracerLength = 2000f;
                    }
                }


                // The beam ignites by default. The config switch replaces only the base damage
                // type with Generic and leaves the extended type and the source unchanged.
                DamageTypeCombo damageType = new DamageTypeCombo(DamageType.IgniteOnHit, DamageTypeExtended.Generic, DamageSource.NoneSpecified);
                if (!Configs.auriBeamIgnite)
                {
                    damageType.damageType = DamageType.Generic;
                }

                // Damage is damageStat times auriBeamDamage; for example, 12 × 5 gives 60 at the
                // sweet spot. baseForce pushes outward at 20% of the configured force, and
                // bonusForce adds the full configured force along the beam.
                new BlastAttack
                {
                    attacker = base.gameObject,
                    inflictor = base.gameObject,
                    teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                    baseDamage = this.damageStat * Configs.auriBeamDamage,
                    baseForce = Configs.auriBeamForce * 0.2f,
                    damageType = damageType,
                    position = point,
                    radius = Configs.auriBeamRadius,
                    falloffModel = BlastAttack.FalloffModel.SweetSpot,
                    bonusForce = Configs.auriBeamForce * modifiedAimRay.direction
                }.Fire();

                if (tracerEffectPrefab)
                {
                    // This bullet deals no damage and no force. It only draws the tracer from the
                    // muzzle and spawns golem-laser hit effects, with its reach capped at
                    // tracerLength.
                    new BulletAttack
                    {
                        owner = base.gameObject,
                        weapon = base.gameObject,
                        origin = this.modifiedAimRay.origin,
                        aimVector = this.modifiedAimRay.direction,
                        minSpread = 0f,
                        maxSpread = 0f,
                        bulletCount = 1U,
                        damage = 0f,
                        force = 0f,
                        isCrit = false,
                        muzzleName = muzzleName,
                        procCoefficient = 0.1f,
                        hitEffectPrefab = EntityStates.GolemMonster.FireLaser.hitEffectPrefab,
                        HitEffectNormal = false,
                        tracerEffectPrefab = tracerEffectPrefab,
                        radius = 0f,
                        maxDistance = tracerLength
                    }.Fire();
                }
                // The burst sound plays only on the authority, on top of the attack sound that
                // every instance played earlier.
                Util.PlaySound(LaserFatherBurst.attackSoundString, base.gameObject);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority leaves the state, once fixedAge reaches the attack-speed-scaled
            // duration.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Reports Skill as the minimum interrupt priority, so states with lower priority
            // cannot cut the beam short.
            return InterruptPriority.Skill;
        }

        /// <summary>
        /// Takes the golem laser's muzzle effect when this class's statics are initialised.
        /// </summary>
        public static GameObject effectPrefab = EntityStates.GolemMonster.FireLaser.effectPrefab;

        /// <summary>
        /// If this stays null, OnEnter skips the tracer bullet entirely.
        /// </summary>
        public static GameObject tracerEffectPrefab;

        public static string attackSoundString;

        /// <summary>
        /// Set by whoever creates the state; it replaces the aim direction.
        /// </summary>
        public Vector3 laserDirection;

        public static float baseDuration = 1.5f;

        private float duration;

        private static int FireLaserStateHash = Animator.StringToHash("FireLaser");

        private static int FireLaserParamHash = Animator.StringToHash("FireLaser.playbackRate");

        /// <summary>
        /// The aim ray with its origin kept and its direction replaced by laserDirection.
        /// </summary>
        private Ray modifiedAimRay;
    }
}
