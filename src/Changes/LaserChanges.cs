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
        /// Passing false keeps the clone out of network registration, so each client instantiates
        /// it locally.
        /// </summary>
        public static GameObject laserAimPrefab = PrefabAPI.InstantiateClone((Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2_FalseSon.FalseSonChargedLaser_prefab)).WaitForCompletion(), "StormboundLaserTargetPrefab", false);

        /// <summary>
        /// Empty prefab that gets its Light component added at charge time.
        /// </summary>
        public static GameObject lightPrefab = PrefabAPI.CreateEmptyPrefab("StormboundStatueLight");

        public int currentPhase = 0;
        BuffDef LaserTargetDebuff = Main.LaserTargetDebuff;
        public int laserDisables = 0;

        List<LaserTargetInfo2> laserTargets;

        public static Light statueLight;
        public static GameObject lightObject;

        /// <summary>
        /// Per-player beam state for one firing, rebuilt on each fire OnEnter.
        /// </summary>
        private class LaserTargetInfo2
        {
            public GameObject laserEffect;
            public GameObject laserEffect2;
            public Transform laserEffectEnd;
            public HurtBox hurtbox;
            public CharacterBody body;
            public float lockOnStopwatch;
            public bool isLockOnDelayComplete;
            public bool laserActive;
            public Vector3 lastLockedOnPosition;
            /// <summary>
            /// Stack count seen on the previous update, used to detect changes.
            /// </summary>
            public int debuffTracker;
        }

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

            // Hooks every timed buff application in the game, which is why the handler filters on
            // the debuff first.
            On.RoR2.CharacterBody.AddTimedBuff_BuffDef_float_int += LaserTargetingDecay;
        }

        private void OnMeridianStart(On.RoR2.MeridianEventTriggerInteraction.orig_Start orig, MeridianEventTriggerInteraction self)
        {
            orig(self);
        }

        private void LaserTargetingDecay(On.RoR2.CharacterBody.orig_AddTimedBuff_BuffDef_float_int orig, CharacterBody self, BuffDef buffDef, float duration, int maxStacks)
        {
            // orig runs first so the stack just added is already in timedBuffs and gets counted
            // and retimed below.
            orig(self, buffDef, duration, maxStacks);

            // All other buffs pass through untouched. Every application of this debuff rewrites
            // the timers of all its stacks in list order.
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

                        // Each stack gets its own timer, so stacks run out one at a time after
                        // hits stop. With tick rate 0.5 and decay rate 0.2, stack 1 lasts 0.3 +
                        // 0.05 + 0.2 = 0.55 s, stack 2 lasts 0.75 s and stack 3 lasts 0.95 s. The
                        // first stack outlives one tick by 0.05 s, so steady hits refresh the
                        // count before it drops.
                        float newDuration = (Configs.laserTickRate - Configs.laserDecayRate) + 0.05f + (counter * Configs.laserDecayRate);
                        
                        element.timer = newDuration;
                        element.totalDuration = newDuration;
                    }
                }
            }
        }

        private void OnLaserChargeEnter(On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.orig_OnEnter orig, LunarGazeLaserCharge self)
        {
            // State 0 leaves currentPhase at its previous value. Otherwise phase is state minus
            // one.
            if ((int)MeridianEventTriggerInteraction.instance.meridianEventState > 0)
                currentPhase = (int)MeridianEventTriggerInteraction.instance.meridianEventState - 1;

            // lightObject is static and created once. It is placed at the first statue that
            // charges and aimed at the arena centre, then reused.
            if (lightObject == null)
            {
                lightObject = UnityEngine.Object.Instantiate<GameObject>(lightPrefab);
                lightObject.transform.position = self.gameObject.transform.position;
                lightObject.transform.LookAt(MeridianEventTriggerInteraction.instance.arenaCenter.transform.position);
            }

            // The prefab is empty, so the Light is added on first use and fetched after that.
            statueLight = lightObject.GetComponent<Light>();
            if (statueLight == null)
            {
                statueLight = lightObject.AddComponent<Light>();
            }

            // A first FPS dip turns the light off only for the current attack. From the second dip
            // on, laserDisables is 2 or more and this keeps it off for good.
            statueLight.enabled = Configs.laserLightEnable && laserDisables < 2;

            statueLight.bounceIntensity = 0f;
            statueLight.range = 3000;
            statueLight.shadows = QualitySettings.shadows;
            statueLight.shadowCustomResolution = 5000;
            statueLight.shape = LightShape.Cone;
            statueLight.spotAngle = 12;
            statueLight.shadowNearPlane = 315;
            statueLight.shadowBias = -5;
            statueLight.shadowStrength = 1f;

            // Intensity starts at zero and is ramped in the charge FixedUpdate.
            statueLight.intensity = 0f;
            statueLight.color = new Color(0.45f, 0.45f, 0.75f);
            statueLight.type = LightType.Spot;

            orig(self);

            // The FPS check comes after orig so it sees the frame rate with the charge under way.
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
                // Linear ramp to laserLightIntensity over the charge duration, capped at 3. With
                // intensity 2 and a 2 s charge, it is 1 after 1 s.
                statueLight.intensity = Mathf.Min(3f, self.chargingStopwatch * (Configs.laserLightIntensity / LunarGazeLaserCharge.duration));
            }
        }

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
                    // Linear fade over the wind-down. Halfway through, the light is at half
                    // intensity, and Max keeps it from going negative once the stopwatch passes
                    // the duration.
                    statueLight.intensity = Mathf.Max(Configs.laserLightIntensity * ((self.windDownDuration - self.windDownStopwatch) / self.windDownDuration), 0);
                }
            }

            foreach (LaserTargetInfo2 laserTargetInfo_ in laserTargets)
            {
                if (laserTargetInfo_.laserEffect && laserTargetInfo_.laserEffect2 && laserTargetInfo_.body)
                {
                    if (!laserTargetInfo_.isLockOnDelayComplete)
                    {
                        // This fade uses the state's stopwatch, not the per-target one. At 0 s
                        // alpha is 0.5, at 0.25 s it is 0.25, and from 0.75 s on it stays at the
                        // 0.05 floor.
                        float alpha = Mathf.Max(0.05f, 0.5f - self.stopwatch / (self.stopwatch + 0.75f));
                        Main.SetAlpha(laserTargetInfo_.laserEffect, alpha);
                    }
                    else if (laserTargetInfo_.debuffTracker != laserTargetInfo_.body.GetBuffCount(LaserTargetDebuff))
                    {
                        laserTargetInfo_.debuffTracker = laserTargetInfo_.body.GetBuffCount(LaserTargetDebuff);
                        
                        if (!laserTargetInfo_.laserActive)
                        {
                            // Alpha grows with the square of the stacks: 0 stacks gives 0.05, 5
                            // gives 0.30 and 9 gives 0.86.
                            float alpha = 0.05f + (laserTargetInfo_.debuffTracker * laserTargetInfo_.debuffTracker * 0.01f);
                            Main.SetAlpha(laserTargetInfo_.laserEffect, alpha);
                        }

                        // Ten stacks is the trigger. A parrying player gets a zero-damage parry
                        // proc and loses all stacks, and the beam stays in aiming mode. Anyone
                        // else gets switched to the damaging beam.
                        if (!laserTargetInfo_.laserActive && laserTargetInfo_.body.HasBuff(LaserTargetDebuff) && laserTargetInfo_.body.GetBuffCount(LaserTargetDebuff) >= 10)
                        {
                            if(laserTargetInfo_.body.HasBuff(DLC3Content.Buffs.Parrying))
                            {
                                var damageInfo1 = new DamageInfo
                                {
                                    position = laserTargetInfo_.body.transform.position,
                                    attacker = self.gameObject,
                                    inflictor = self.gameObject,
                                    damage = 0f,
                                    damageColorIndex = DamageColorIndex.Default,
                                    damageType = DamageType.Generic,
                                    crit = false,
                                    procChainMask = default(ProcChainMask),
                                    procCoefficient = 0f
                                };
                                laserTargetInfo_.body.healthComponent.ProcParry(damageInfo1);

                                laserTargetInfo_.body.SetBuffCount(LaserTargetDebuff.buffIndex, 0);
                            }
                            else
                            {
                                laserTargetInfo_.laserActive = true;

                                laserTargetInfo_.laserEffect2.SetActive(true);
                                laserTargetInfo_.laserEffect2.transform.position = laserTargetInfo_.laserEffect.transform.position;
                                laserTargetInfo_.laserEffect2.transform.rotation = laserTargetInfo_.laserEffect.transform.rotation;

                                // laserEffectEnd must point at the visible beam's end, because the
                                // targeting code moves whatever it points to. The pose is copied
                                // before the old beam is hidden.
                                ChildLocator childLocator = laserTargetInfo_.laserEffect2.GetComponent<ChildLocator>();
                                laserTargetInfo_.laserEffectEnd = childLocator.FindChild("LaserEnd");
                                laserTargetInfo_.laserEffect.SetActive(false);
                            }
                        }
                        else if (laserTargetInfo_.laserActive && laserTargetInfo_.body.GetBuffCount(LaserTargetDebuff) < 10)
                        {
                            laserTargetInfo_.laserActive = false;

                            laserTargetInfo_.laserEffect.SetActive(true);
                            laserTargetInfo_.laserEffect.transform.position = laserTargetInfo_.laserEffect2.transform.position;
                            laserTargetInfo_.laserEffect.transform.rotation = laserTargetInfo_.laserEffect2.transform.rotation;

                            // Same handover in reverse once stacks fall below ten.
                            ChildLocator childLocator = laserTargetInfo_.laserEffect.GetComponent<ChildLocator>();
                            laserTargetInfo_.laserEffectEnd = childLocator.FindChild("LaserEnd");
                            laserTargetInfo_.laserEffect2.SetActive(false);
                        }
                    }
                }
            }
        }

        private void OnLaserFireExit(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_OnExit orig, LunarGazeLaserFire self)
        {
            if (statueLight != null)
            {
                statueLight.intensity = 0f;
                // The light stays off until the next charge re-enables it through config and
                // laserDisables.
                statueLight.enabled = false;
            }

            foreach (LaserTargetInfo2 laserTargetInfo_ in laserTargets)
            {
                // The loop sound started on each aiming beam's end is stopped here, before both
                // beams are destroyed.
                Util.PlaySound(self.stopLoopSoundString, laserTargetInfo_.laserEffect.GetComponent<ChildLocator>().FindChild("LaserEnd").gameObject);
                EntityStates.EntityState.Destroy(laserTargetInfo_.laserEffect);
                EntityStates.EntityState.Destroy(laserTargetInfo_.laserEffect2);
            }
        }

        /// <summary>
        /// orig is never called. This method alone drives aiming and firing for every target each
        /// frame.
        /// </summary>
        private void OnLaserFireTarget(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_UpdateTargettingLasers orig, LunarGazeLaserFire self)
        {
            self.lockOnDelayDuration = 1f;


            // One bullet per target every laserTickRate seconds, the same interval the debuff
            // timers are built around.
            self.fireFrequency = 1f / Configs.laserTickRate;
            self.lunarRuinProcChancePerBullet = 100f;

            self.duration = Main.hardMode ? Configs.thunderLaserDuration : Configs.laserDuration;

            // Phase 3 locks on faster and reaches farther.
            if (currentPhase == 3)
            {
                self.lockOnDelayDuration = 0.75f;
                self.maxDistance = 999f;
            }


            List<LaserTargetInfo2> laserOldBegin = laserTargets;
            float deltaTime = self.GetDeltaTime();

            foreach (LaserTargetInfo2 laserTargetInfo_ in laserTargets)
            {
                Vector3 vector2;
                // When the target is not visible, lock-on restarts from wherever the beam end
                // currently is, so the beam sweeps back onto the target once it is seen again.
                if (laserTargetInfo_.body && laserTargetInfo_.body.GetVisibilityLevel(self.characterBody) >= VisibilityLevel.Visible)
                {
                    vector2 = laserTargetInfo_.hurtbox.transform.position;
                }
                else
                {
                    laserTargetInfo_.lastLockedOnPosition = laserTargetInfo_.laserEffectEnd.transform.position;
                    laserTargetInfo_.isLockOnDelayComplete = false;
                    laserTargetInfo_.lockOnStopwatch = 0f;
                    vector2 = laserTargetInfo_.lastLockedOnPosition;
                }
                
                if (!laserTargetInfo_.isLockOnDelayComplete)
                {
                    laserTargetInfo_.lockOnStopwatch += deltaTime;
                    // Quadratic ease. With a 1 s delay, after 0.5 s the end has covered 0.25 of
                    // the way from the last locked position.
                    float num = laserTargetInfo_.lockOnStopwatch / self.lockOnDelayDuration;
                    float num2 = num * num;
                    vector2 = Vector3.Lerp(laserTargetInfo_.lastLockedOnPosition, vector2, Mathf.Min(num2, 1f));
                    laserTargetInfo_.isLockOnDelayComplete = (num >= 1f);
                }
                else
                {
                    laserTargetInfo_.lastLockedOnPosition = vector2;
                }
                Vector3 direction = vector2 - self.muzzleTransform.position;
                Ray ray = new Ray(self.muzzleTransform.position, direction);
                if (!laserTargetInfo_.laserActive && laserTargetInfo_.laserEffect && laserTargetInfo_.body && laserTargetInfo_.body.transform)
                {
                    RaycastHit raycastHit;
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit, self.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector2 = raycastHit.point;
                    }
                    else
                    {
                        vector2 = laserTargetInfo_.body.transform.position;
                    }

                    float distanceToTarget = (vector2 - self.muzzleTransform.position).magnitude;

                    float distanceToRealTarget = (laserTargetInfo_.body.transform.position - self.muzzleTransform.position).magnitude;

                    // If the ray hits something more than 2 units beyond the player's distance,
                    // the end snaps to the player instead. This only compares lengths, not
                    // direction.
                    if(distanceToTarget - distanceToRealTarget > 2)
                    {
                        vector2 = laserTargetInfo_.body.transform.position;
                    }

                    laserTargetInfo_.laserEffect.transform.rotation = Util.QuaternionSafeLookRotation(vector2 - self.muzzleTransform.position);
                    laserTargetInfo_.laserEffectEnd.transform.position = vector2;
                }
                
                if (laserTargetInfo_.laserActive && laserTargetInfo_.laserEffect2 && laserTargetInfo_.body && laserTargetInfo_.body.transform)
                {
                    RaycastHit raycastHit2;
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit2, self.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector2 = raycastHit2.point;
                    }
                    else
                    {
                        vector2 = laserTargetInfo_.body.transform.position;
                    }

                    laserTargetInfo_.laserEffect2.transform.rotation = Util.QuaternionSafeLookRotation(vector2 - self.muzzleTransform.position);
                    laserTargetInfo_.laserEffectEnd.transform.position = vector2;
                }
                if (self.fireStopwatch > 1f / self.fireFrequency)
                {
                    string targetMuzzle = "HeadMuzzleLaser";
                    // The extra 0.1 lets the bullet reach the end point instead of stopping just
                    // short of it.
                    ModdedFireBullet(self, laserTargetInfo_, self.meridianStatueHeadTransform, ray, targetMuzzle, (vector2 - ray.origin).magnitude + 0.1f, vector2);
                }
            }
        }

        private void OnLaserFireRetract(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_RetractLasers orig, LunarGazeLaserFire self)
        {
            List<LaserTargetInfo2> laserOldBegin = laserTargets;
            foreach (LaserTargetInfo2 laserTargetInfo_ in laserTargets)
            {
                // Cubic ease toward the muzzle. Halfway through the wind-down, the end moves 0.125
                // of the remaining distance each frame.
                float num = self.windDownStopwatch / self.windDownDuration;
                float num2 = num * num * num;
                laserTargetInfo_.laserEffectEnd.transform.position = Vector3.Lerp(laserTargetInfo_.laserEffectEnd.transform.position, self.muzzleTransform.position, Mathf.Min(num2, 1f));
                Vector3 direction = laserTargetInfo_.laserEffectEnd.transform.position - self.muzzleTransform.position;

                Vector3 vector2;
                vector2 = laserTargetInfo_.laserEffectEnd.transform.position;
                Ray ray = new Ray(self.muzzleTransform.position, direction);

                if (!laserTargetInfo_.laserActive && laserTargetInfo_.laserEffect)
                {
                    RaycastHit raycastHit;
                    // The ray is limited to the current beam length, so a retracting beam never
                    // reaches past its own end.
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit, (vector2 - self.muzzleTransform.position).magnitude, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector2 = raycastHit.point;
                    }
                    laserTargetInfo_.laserEffect.transform.rotation = Util.QuaternionSafeLookRotation(vector2 - self.muzzleTransform.position);
                    laserTargetInfo_.laserEffectEnd.transform.position = vector2;
                }
                else if (laserTargetInfo_.laserActive && laserTargetInfo_.laserEffect2)
                {
                    RaycastHit raycastHit2;
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, ray, out raycastHit2, (vector2 - self.muzzleTransform.position).magnitude, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector2 = raycastHit2.point;
                    }
                    laserTargetInfo_.laserEffect2.transform.rotation = Util.QuaternionSafeLookRotation(vector2 - self.muzzleTransform.position);
                    laserTargetInfo_.laserEffectEnd.transform.position = vector2;
                }
                if (self.fireStopwatch > 1f / self.fireFrequency)
                {
                    string targetMuzzle = "HeadMuzzleLaser";
                    ModdedFireBullet(self, laserTargetInfo_, self.meridianStatueHeadTransform, ray, targetMuzzle, (vector2 - ray.origin).magnitude + 0.1f, vector2);
                }
            }
        }
    }
}
