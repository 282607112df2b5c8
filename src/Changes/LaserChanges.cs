/*
 * Reworks the Prime Meridian gaze laser through MonoMod hooks on its charge and fire states. While
 * the laser charges, a spotlight at the statue ramps up, and it fades during the fire wind-down;
 * each hook that touches the light can switch it off when the frame rate drops below a configured
 * threshold. While it fires, each entry in laserTargets drives an aiming laser that tracks its
 * target and calls ModdedFireBullet once per tick. The target's LaserTargetDebuff stack count sets
 * that laser's opacity, and at ten stacks the laser swaps to a damaging one unless the target is
 * parrying. The debuff hook restages the timed stacks so they expire one after another and the
 * count falls off gradually.
 */
using UnityEngine;
using RoR2;
using EntityStates.PrimeMeridian;
using System.Collections.Generic;
using RoR2BepInExPack.GameAssetPathsBetter;
using StormboundFalseSon.Modules;
using System;
using UnityEngine.AddressableAssets;
using R2API;

namespace StormboundFalseSon.Changes
{
    public partial class LaserChanges
    {
        /// <summary>
        /// Clone of the charged laser prefab under a new name, made without network registration.
        /// </summary>
        public static GameObject laserAimPrefab = PrefabAPI.InstantiateClone((Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSon.FalseSonChargedLaser_prefab)).WaitForCompletion(), "StormboundLaserTargetPrefab", false);

        /// <summary>
        /// Empty prefab; Initialize gives it its Light component before anything instantiates it.
        /// </summary>
        public static GameObject lightPrefab = PrefabAPI.CreateEmptyPrefab("StormboundStatueLight");

        /// <summary>
        /// Zero-based encounter phase, taken as meridianEventState minus one; it only updates while
        /// that state is above zero.
        /// </summary>
        public int currentPhase = 0;
        BuffDef LaserTargetDebuff = Main.LaserTargetDebuff;
        /// <summary>
        /// Counts frame-rate dips that switched the light off; the light is re-enabled at the next
        /// charge only while this is below 2, so the second dip turns it off for good.
        /// </summary>
        public int laserDisables = 0;

        /// <summary>
        /// Targets of the current volley; every fire hook below iterates this list.
        /// </summary>
        List<LaserTargetInfo> laserTargets;

        /// <summary>
        /// Static, so the light is shared by all instances and kept across volleys.
        /// </summary>
        public static Light statueLight;
        public static GameObject lightObject;

        /// <summary>
        /// Per-target laser state; exactly one of laserEffect or damagingLaserEffect is visible at
        /// a time, chosen by laserActive.
        /// </summary>
        private class LaserTargetInfo
        {
            public GameObject laserEffect;
            public GameObject damagingLaserEffect;
            /// <summary>
            /// The "LaserEnd" child of whichever effect is currently shown; re-pointed on every
            /// swap.
            /// </summary>
            public Transform laserEffectEnd;
            public HurtBox hurtbox;
            public CharacterBody body;
            /// <summary>
            /// Seconds spent easing the end point toward the target; reset whenever the target
            /// stops being visible.
            /// </summary>
            public float lockOnStopwatch;
            public bool isLockOnDelayComplete;
            public bool laserActive;
            /// <summary>
            /// Where the beam end was last held; the lock-on ease starts from here.
            /// </summary>
            public Vector3 lastLockedOnPosition;
            /// <summary>
            /// Last observed LaserTargetDebuff stack count, so opacity and the swap checks run only
            /// when the count changes.
            /// </summary>
            public int debuffTracker;
        }

        /// <summary>
        /// Run once: each call subscribes every hook again. The Light goes onto the prefab first so
        /// every later instance already carries one.
        /// </summary>
        public void Initialize()
        {
            lightPrefab.AddComponent<UnityEngine.Light>();
            On.RoR2.MeridianEventTriggerInteraction.Start += OnMeridianStart;

            On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.OnEnter += OnLaserChargeEnter;
            On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.FixedUpdate += OnLaserChargeUpdate;

            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.OnEnter += OnLaserFireEnter;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.FixedUpdate += OnLaserFireUpdate;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.OnExit += OnLaserFireExit;


            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.UpdateTargettingLasers += OnLaserFireTarget;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.RetractLasers += OnLaserFireRetract;

            On.RoR2.CharacterBody.AddTimedBuff_BuffDef_float_int += LaserTargetingDecay;
        }

        /// <summary>
        /// Pass-through hook; it adds nothing around the original Start.
        /// </summary>
        private void OnMeridianStart(On.RoR2.MeridianEventTriggerInteraction.orig_Start orig, MeridianEventTriggerInteraction self)
        {
            orig(self);
        }

        /// <summary>
        /// Runs the original first, so the new stack is already in timedBuffs when the durations
        /// are rewritten.
        /// </summary>
        private void LaserTargetingDecay(On.RoR2.CharacterBody.orig_AddTimedBuff_BuffDef_float_int orig, CharacterBody self, BuffDef buffDef, float duration, int maxStacks)
        {
            orig(self, buffDef, duration, maxStacks);

            if (buffDef == Main.LaserTargetDebuff)
            {
                BuffIndex buffIndex = buffDef.buffIndex;
                int counter = 0;
                for (int i = 0; i < self.timedBuffs.Count; i++)
                {
                    CharacterBody.TimedBuff element = self.timedBuffs[i];
                    if (element.buffIndex == buffIndex)
                    {
                        counter++;

                        // The n-th matching stack gets tickRate + 0.05 + (n-1) × decayRate, so the
                        // stacks run out one at a time. With tickRate 0.5 and decayRate 0.2, the
                        // first lasts 0.55 s, the second 0.75 s, the third 0.95 s.
                        float newDuration = (Configs.laserTickRate - Configs.laserDecayRate) + 0.05f + (counter * Configs.laserDecayRate);
                        
                        // Timer and totalDuration are set together so the stack starts its
                        // countdown from the new length.
                        element.timer = newDuration;
                        element.totalDuration = newDuration;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the phase and builds the light before orig runs, so the charge state starts with
        /// the light in place.
        /// </summary>
        private void OnLaserChargeEnter(On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.orig_OnEnter orig, LunarGazeLaserCharge self)
        {
            if ((int)MeridianEventTriggerInteraction.instance.meridianEventState > 0)
                currentPhase = (int)MeridianEventTriggerInteraction.instance.meridianEventState - 1;

            // Unity's null check is also true for a destroyed object, so the light is rebuilt once
            // the old one is gone. It sits at the statue and aims at the arena center.
            if (lightObject == null)
            {
                lightObject = UnityEngine.Object.Instantiate<GameObject>(lightPrefab);
                lightObject.transform.position = self.gameObject.transform.position;
                lightObject.transform.LookAt(MeridianEventTriggerInteraction.instance.arenaCenter.transform.position);
            }

            statueLight = lightObject.GetComponent<Light>();
            // Fallback for the case where the instance carries no Light.
            if (statueLight == null)
            {
                statueLight = lightObject.AddComponent<Light>();
            }

            // A first frame-rate dip only affects one volley; from two dips on, the light stays
            // off.
            statueLight.enabled = Configs.laserLightEnable && laserDisables < 2;

            statueLight.bounceIntensity = 0f;
            statueLight.range = 3000;
            statueLight.shadows = QualitySettings.shadows;
            // Wide spotlight cone settings; the 12° cone and far shadow near plane suit a beam
            // cast across the whole arena from the statue.
            statueLight.shadowCustomResolution = 5000;
            statueLight.shape = LightShape.Cone;
            statueLight.spotAngle = 12;
            statueLight.shadowNearPlane = 315;
            statueLight.shadowBias = -5;
            statueLight.shadowStrength = 1f;

            // Starts dark; OnLaserChargeUpdate raises the intensity as the charge builds.
            statueLight.intensity = 0f;
            statueLight.color = new Color(0.45f, 0.45f, 0.75f);
            statueLight.type = LightType.Spot;

            orig(self);

            // Frame-rate check after orig; the first dip only logs a temporary disable, and the
            // second makes it permanent through laserDisables.
            if (statueLight.enabled == true && FPSCounter.currentFPS < Configs.laserLightAutoDisable)
            {
                statueLight.enabled = false;
                laserDisables++;
                if(laserDisables > 1)
                {
                    Log.Warning("FPS dipped below threshold again, permanently disabling Light VFX");
                }
                else
                {
                    Log.Warning("FPS dipped below threshold, temporarily disabling Light VFX");
                }
            }
        }

        /// <summary>
        /// Keeps currentPhase current in case the encounter state advances during the charge.
        /// </summary>
        private void OnLaserChargeUpdate(On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.orig_FixedUpdate orig, LunarGazeLaserCharge self)
        {
            if ((int)MeridianEventTriggerInteraction.instance.meridianEventState > 0)
                currentPhase = (int)MeridianEventTriggerInteraction.instance.meridianEventState - 1;

            orig(self);

            if (statueLight != null)
            {
                if (statueLight.enabled == true && FPSCounter.currentFPS < Configs.laserLightAutoDisable)
                {
                    statueLight.enabled = false;
                    laserDisables++;
                    if (laserDisables > 1)
                    {
                        Log.Warning("FPS dipped below threshold again, permanently disabling Light VFX");
                    }
                    else
                    {
                        Log.Warning("FPS dipped below threshold, temporarily disabling Light VFX");
                    }
                }
                // Ramps linearly so the configured intensity is reached when the charge ends,
                // capped at 3. With intensity 2 and a 4 s charge, the light is at 1 after 2 s.
                statueLight.intensity = Mathf.Min(3f, self.chargingStopwatch * (Configs.laserLightIntensity / LunarGazeLaserCharge.duration));
            }
        }

        /// <summary>
        /// Runs orig first so the stopwatch and wind-down values read below are already updated for
        /// this frame.
        /// </summary>
        private void OnLaserFireUpdate(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_FixedUpdate orig, LunarGazeLaserFire self)
        {
            orig(self);

            if (statueLight != null)
            {
                if (statueLight.enabled == true && FPSCounter.currentFPS < Configs.laserLightAutoDisable)
                {
                    statueLight.enabled = false;
                    laserDisables++;
                    if (laserDisables > 1)
                    {
                        Log.Warning("FPS dipped below threshold again, permanently disabling Light VFX");
                    }
                    else
                    {
                        Log.Warning("FPS dipped below threshold, temporarily disabling Light VFX");
                    }
                }

                if (self.isWindingDown)
                {
                    // Fades linearly from the configured intensity to 0 across the wind-down; Max
                    // keeps it from going negative once the stopwatch runs past the duration.
                    statueLight.intensity = Mathf.Max(Configs.laserLightIntensity * ((self.windDownDuration - self.windDownStopwatch) / self.windDownDuration), 0);
                }
            }

            foreach (LaserTargetInfo laserTargetInfo in laserTargets)
            {
                // Skips targets whose body or effects have been destroyed.
                if (laserTargetInfo.laserEffect && laserTargetInfo.damagingLaserEffect && laserTargetInfo.body)
                {
                    if (!laserTargetInfo.isLockOnDelayComplete)
                    {
                        // Before lock-on, opacity falls from 0.5 at stopwatch 0 to the 0.05 floor
                        // at about 0.61 s (0.5 − 0.61/1.36 ≈ 0.05).
                        float alpha = Mathf.Max(0.05f, 0.5f - self.stopwatch / (self.stopwatch + 0.75f));
                        Main.SetAlpha(laserTargetInfo.laserEffect, alpha);
                    }
                    else if (laserTargetInfo.debuffTracker != laserTargetInfo.body.GetBuffCount(LaserTargetDebuff))
                    {
                        laserTargetInfo.debuffTracker = laserTargetInfo.body.GetBuffCount(LaserTargetDebuff);
                        
                        if (!laserTargetInfo.laserActive)
                        {
                            // Opacity grows with the square of the stack count: 5 stacks give
                            // 0.30, 9 stacks give 0.86; the damaging laser takes over at 10.
                            float alpha = 0.05f + (laserTargetInfo.debuffTracker * laserTargetInfo.debuffTracker * 0.01f);
                            Main.SetAlpha(laserTargetInfo.laserEffect, alpha);
                        }

                        // Ten or more stacks arms the laser unless the target is parrying.
                        if (!laserTargetInfo.laserActive && laserTargetInfo.body.HasBuff(LaserTargetDebuff) && laserTargetInfo.body.GetBuffCount(LaserTargetDebuff) >= 10)
                        {
                            // A parrying target triggers a parry with a zero-damage hit from the
                            // statue and loses all stacks, so the preview laser stays up and
                            // starts again from zero.
                            if(laserTargetInfo.body.HasBuff(DLC3Content.Buffs.Parrying))
                            {
                                var damageInfo = new DamageInfo
                                {
                                    position = laserTargetInfo.body.transform.position,
                                    attacker = self.gameObject,
                                    inflictor = self.gameObject,
                                    damage = 0f,
                                    damageColorIndex = DamageColorIndex.Default,
                                    damageType = DamageType.Generic,
                                    crit = false,
                                    procChainMask = default(ProcChainMask),
                                    procCoefficient = 0f
                                };
                                laserTargetInfo.body.healthComponent.ProcParry(damageInfo);

                                laserTargetInfo.body.SetBuffCount(LaserTargetDebuff.buffIndex, 0);
                            }
                            else
                            {
                                // Swap to the damaging laser: it takes the preview's pose,
                                // laserEffectEnd is re-pointed to its end child, and the preview
                                // is hidden.
                                laserTargetInfo.laserActive = true;

                                laserTargetInfo.damagingLaserEffect.SetActive(true);
                                laserTargetInfo.damagingLaserEffect.transform.position = laserTargetInfo.laserEffect.transform.position;
                                laserTargetInfo.damagingLaserEffect.transform.rotation = laserTargetInfo.laserEffect.transform.rotation;

                                ChildLocator childLocator = laserTargetInfo.damagingLaserEffect.GetComponent<ChildLocator>();
                                laserTargetInfo.laserEffectEnd = childLocator.FindChild("LaserEnd");
                                laserTargetInfo.laserEffect.SetActive(false);
                            }
                        }
                        else if (laserTargetInfo.laserActive && laserTargetInfo.body.GetBuffCount(LaserTargetDebuff) < 10)
                        {
                            laserTargetInfo.laserActive = false;

                            laserTargetInfo.laserEffect.SetActive(true);
                            laserTargetInfo.laserEffect.transform.position = laserTargetInfo.damagingLaserEffect.transform.position;
                            laserTargetInfo.laserEffect.transform.rotation = laserTargetInfo.damagingLaserEffect.transform.rotation;

                            ChildLocator childLocator = laserTargetInfo.laserEffect.GetComponent<ChildLocator>();
                            laserTargetInfo.laserEffectEnd = childLocator.FindChild("LaserEnd");
                            laserTargetInfo.damagingLaserEffect.SetActive(false);
                        }
                    }
                }
            }
        }

        private void OnLaserFireExit(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_OnExit orig, LunarGazeLaserFire self)
        {
            // Switches the light off so it does not linger between volleys.
            if (statueLight != null)
            {
                statueLight.intensity = 0f;
                statueLight.enabled = false;
            }

            foreach (LaserTargetInfo laserTargetInfo in laserTargets)
            {
                // Stops the loop sound at the preview laser's end before both effects are
                // destroyed.
                Util.PlaySound(self.stopLoopSoundString, laserTargetInfo.laserEffect.GetComponent<ChildLocator>().FindChild("LaserEnd").gameObject);
                EntityStates.EntityState.Destroy(laserTargetInfo.laserEffect);
                EntityStates.EntityState.Destroy(laserTargetInfo.damagingLaserEffect);
            }
        }

        /// <summary>
        /// Replaces the original targeting update; orig is never called, so all aiming and firing
        /// for the volley happens here.
        /// </summary>
        private void OnLaserFireTarget(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_UpdateTargettingLasers orig, LunarGazeLaserFire self)
        {
            self.lockOnDelayDuration = 1f;


            // One shot per laserTickRate seconds, which the fireStopwatch check below compares
            // against.
            self.fireFrequency = 1f / Configs.laserTickRate;
            self.lunarRuinProcChancePerBullet = 100f;

            self.duration = Main.hardMode ? Configs.thunderLaserDuration : Configs.laserDuration;

            // Phase 3 locks on faster and effectively removes the range limit.
            if (currentPhase == 3)
            {
                self.lockOnDelayDuration = 0.75f;
                self.maxDistance = 999f;
            }


            float deltaTime = self.GetDeltaTime();

            foreach (LaserTargetInfo laserTargetInfo in laserTargets)
            {
                Vector3 endPosition;
                // A visible target is aimed at directly; otherwise the lock-on resets and the beam
                // holds where its end currently is.
                if (laserTargetInfo.body && laserTargetInfo.body.GetVisibilityLevel(self.characterBody) >= VisibilityLevel.Visible)
                {
                    endPosition = laserTargetInfo.hurtbox.transform.position;
                }
                else
                {
                    laserTargetInfo.lastLockedOnPosition = laserTargetInfo.laserEffectEnd.transform.position;
                    laserTargetInfo.isLockOnDelayComplete = false;
                    laserTargetInfo.lockOnStopwatch = 0f;
                    endPosition = laserTargetInfo.lastLockedOnPosition;
                }
                
                if (!laserTargetInfo.isLockOnDelayComplete)
                {
                    laserTargetInfo.lockOnStopwatch += deltaTime;
                    // Quadratic ease from the last held point; with a 1 s delay, half a second in
                    // the end has covered a quarter of the distance.
                    float progress = laserTargetInfo.lockOnStopwatch / self.lockOnDelayDuration;
                    float easedProgress = progress * progress;
                    endPosition = Vector3.Lerp(laserTargetInfo.lastLockedOnPosition, endPosition, Mathf.Min(easedProgress, 1f));
                    laserTargetInfo.isLockOnDelayComplete = (progress >= 1f);
                }
                else
                {
                    // While locked, the held point follows the target so a later loss of sight
                    // starts from here.
                    laserTargetInfo.lastLockedOnPosition = endPosition;
                }
                Vector3 direction = endPosition - self.muzzleTransform.position;
                Ray ray = new Ray(self.muzzleTransform.position, direction);
                // Preview laser: it stops at the first world or entity hit, but if that hit lies
                // more than 2 units beyond the target's own distance, it snaps to the body. A wall
                // at 60 units behind a target at 50 units gives the body position.
                if (!laserTargetInfo.laserActive && laserTargetInfo.laserEffect && laserTargetInfo.body && laserTargetInfo.body.transform)
                {
                    RaycastHit raycastHit;
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit, self.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        endPosition = raycastHit.point;
                    }
                    else
                    {
                        endPosition = laserTargetInfo.body.transform.position;
                    }

                    float distanceToTarget = (endPosition - self.muzzleTransform.position).magnitude;

                    float distanceToRealTarget = (laserTargetInfo.body.transform.position - self.muzzleTransform.position).magnitude;

                    if(distanceToTarget - distanceToRealTarget > 2)
                    {
                        endPosition = laserTargetInfo.body.transform.position;
                    }

                    laserTargetInfo.laserEffect.transform.rotation = Util.QuaternionSafeLookRotation(endPosition - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = endPosition;
                }
                
                // The damaging laser stops at the first hit, with no overshoot clamp, so cover
                // blocks it.
                if (laserTargetInfo.laserActive && laserTargetInfo.damagingLaserEffect && laserTargetInfo.body && laserTargetInfo.body.transform)
                {
                    RaycastHit raycastHit;
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit, self.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        endPosition = raycastHit.point;
                    }
                    else
                    {
                        endPosition = laserTargetInfo.body.transform.position;
                    }

                    laserTargetInfo.damagingLaserEffect.transform.rotation = Util.QuaternionSafeLookRotation(endPosition - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = endPosition;
                }
                // The range is the beam length plus 0.1 so the shot reaches the end point rather
                // than stopping just short of it.
                if (self.fireStopwatch > 1f / self.fireFrequency)
                {
                    string targetMuzzle = "HeadMuzzleLaser";
                    ModdedFireBullet(self, laserTargetInfo, self.meridianStatueHeadTransform, ray, targetMuzzle, (endPosition - ray.origin).magnitude + 0.1f, endPosition);
                }
            }
        }

        /// <summary>
        /// Replaces the retract step; each call lerps the current end toward the muzzle by a cubic
        /// ease of wind-down progress. Since it lerps from where the end already is, the pull
        /// compounds over the frames.
        /// </summary>
        private void OnLaserFireRetract(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_RetractLasers orig, LunarGazeLaserFire self)
        {
            foreach (LaserTargetInfo laserTargetInfo in laserTargets)
            {
                float progress = self.windDownStopwatch / self.windDownDuration;
                float easedProgress = progress * progress * progress;
                laserTargetInfo.laserEffectEnd.transform.position = Vector3.Lerp(laserTargetInfo.laserEffectEnd.transform.position, self.muzzleTransform.position, Mathf.Min(easedProgress, 1f));
                Vector3 direction = laserTargetInfo.laserEffectEnd.transform.position - self.muzzleTransform.position;

                Vector3 endPosition = laserTargetInfo.laserEffectEnd.transform.position;
                Ray ray = new Ray(self.muzzleTransform.position, direction);

                if (!laserTargetInfo.laserActive && laserTargetInfo.laserEffect)
                {
                    RaycastHit raycastHit;
                    // The raycast only reaches the current beam length, so an obstacle between the
                    // muzzle and the retracting end shortens the beam.
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit, (endPosition - self.muzzleTransform.position).magnitude, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        endPosition = raycastHit.point;
                    }
                    laserTargetInfo.laserEffect.transform.rotation = Util.QuaternionSafeLookRotation(endPosition - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = endPosition;
                }
                else if (laserTargetInfo.laserActive && laserTargetInfo.damagingLaserEffect)
                {
                    RaycastHit raycastHit;
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit, (endPosition - self.muzzleTransform.position).magnitude, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        endPosition = raycastHit.point;
                    }
                    laserTargetInfo.damagingLaserEffect.transform.rotation = Util.QuaternionSafeLookRotation(endPosition - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = endPosition;
                }
                // Shots keep firing along the shrinking beam while it retracts.
                if (self.fireStopwatch > 1f / self.fireFrequency)
                {
                    string targetMuzzle = "HeadMuzzleLaser";
                    ModdedFireBullet(self, laserTargetInfo, self.meridianStatueHeadTransform, ray, targetMuzzle, (endPosition - ray.origin).magnitude + 0.1f, endPosition);
                }
            }
        }
    }
}
