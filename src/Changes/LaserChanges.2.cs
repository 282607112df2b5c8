using R2API;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using RoR2BepInExPack;
using EntityStates.PrimeMeridian;
using StormboundFalseSon.Modules;

namespace StormboundFalseSon.Changes
{
    public class LaserChanges
    {
        public void Initialize()
        {
            lightPrefab.AddComponent<UnityEngine.Light>();
            // fire
            On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.OnEnter += OnLaserChargeEnter;
            On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.FixedUpdate += OnLaserChargeUpdate;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.OnEnter += OnLaserFireEnter;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.FixedUpdate += OnLaserFireUpdate;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.OnExit += OnLaserFireExit;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.UpdateTargettingLasers += OnLaserFireTarget;
            On.EntityStates.PrimeMeridian.LunarGazeLaserFire.RetractLasers += OnLaserFireRetract;
            On.RoR2.CharacterBody.AddTimedBuff_BuffDef_float_int += LaserTargetingDecay;
        }

        // fire
        public int currentPhase = 0;
        private BuffDef LaserTargetDebuff = Main.LaserTargetDebuff;
        public int laserDisables = 0;
        private List<LaserTargetInfo2> laserTargets;
        public static Light statueLight;
        public static GameObject lightObject;

        public static GameObject laserAimPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(GameAssetPathsBetter.RoR2_DLC2_FalseSon.FalseSonChargedLaser_prefab).WaitForCompletion(),
            "StormboundLaserTargetPrefab",
            false);
        public static GameObject lightPrefab = PrefabAPI.CreateEmptyPrefab("StormboundStatueLight");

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

            public int debuffTracker;
        }

        // i stole this regen regen math
        private void LaserTargetingDecay(On.RoR2.CharacterBody.orig_AddTimedBuff_BuffDef_float_int orig, CharacterBody self, BuffDef buffDef, float duration, int maxStacks)
        {
            // The base call runs first so the newly added stack is already in timedBuffs when the
            // timers are rewritten below.
            orig(self, buffDef, duration, maxStacks);

            if (buffDef == Main.LaserTargetDebuff)
            {
                var existingBuffIndex = buffDef.buffIndex;
                var count = 0;
                // All timers of this buff are reset here, not only the new one. Every hit
                // therefore restarts the whole staggered countdown from the start.
                for (int i = 0; i < self.timedBuffs.Count; i++)
                {
                    var timedBuff = self.timedBuffs[i];

                    if (timedBuff.buffIndex == existingBuffIndex)
                    {
                        // Each stack expires one decay step after the previous one.
                        count++;
                        // With tick rate T and decay step D, stack n lasts T - D + 0.05 + n*D. For
                        // example, T = 0.2 and D = 0.5 give 0.25 s, 0.75 s, 1.25 s and so on, so
                        // stacks fall off one at a time. The 0.05 keeps the newest stack alive
                        // slightly past the next tick.
                        var newDuration = Configs.laserTickRate - Configs.laserDecayRate + 0.05f + (count * Configs.laserDecayRate);

                        timedBuff.timer = newDuration;
                        timedBuff.totalDuration = newDuration;
                    }
                }
            }
        }

        private void OnLaserChargeEnter(On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.orig_OnEnter orig, LunarGazeLaserCharge self)
        {
            // An event state of 0 leaves currentPhase at its previous value. Otherwise the phase
            // is the event state minus one.
            if (MeridianEventTriggerInteraction.instance.meridianEventState > 0)
            {
                currentPhase = (int)MeridianEventTriggerInteraction.instance.meridianEventState - 1;
            }

            // One light object is shared across attacks and created on first use. It is aimed once
            // from the statue toward the arena centre.
            if (lightObject == null)
            {
                lightObject = GameObject.Instantiate(lightPrefab);

                lightObject.transform.position = self.gameObject.transform.position;

                lightObject.transform.LookAt(RoR2.MeridianEventTriggerInteraction.instance.arenaCenter.transform.position);
            }

            statueLight = lightObject.GetComponent<UnityEngine.Light>();

            if (statueLight == null)
            {
                statueLight = lightObject.AddComponent<UnityEngine.Light>();
            }

            // The light stays off after two auto-disables in a session. One disable only affects
            // the current attack.
            statueLight.enabled = Configs.laserLightEnable && laserDisables < 2;

            statueLight.bounceIntensity = 0f;

            statueLight.range = 3000f;

            statueLight.shadows = UnityEngine.QualitySettings.shadows;

            statueLight.shadowCustomResolution = 5000;

            statueLight.shape = UnityEngine.LightShape.Cone;

            statueLight.spotAngle = 12f;

            statueLight.shadowNearPlane = 315f;

            statueLight.shadowBias = -5f;

            statueLight.shadowStrength = 1f;

            // The light starts dark and is brightened by the charge ramp.
            statueLight.intensity = 0f;

            statueLight.color = new UnityEngine.Color(0.45f, 0.45f, 0.75f);

            statueLight.type = UnityEngine.LightType.Spot;

            orig(self);

            // The frame rate is checked after orig so the base charge setup counts toward the
            // measured frame rate. Each drop increments laserDisables once, because the light is
            // then off.
            if (statueLight.enabled && FPSCounter.currentFPS < Configs.laserLightAutoDisable)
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
            return;
        }

        private void OnLaserChargeUpdate(On.EntityStates.PrimeMeridian.LunarGazeLaserCharge.orig_FixedUpdate orig, LunarGazeLaserCharge self)
        {
            if (MeridianEventTriggerInteraction.instance.meridianEventState > 0)
            {
                currentPhase = (int)MeridianEventTriggerInteraction.instance.meridianEventState - 1;
            }

            orig(self);

            if (statueLight != null)
            {
                if (statueLight.enabled && FPSCounter.currentFPS < Configs.laserLightAutoDisable)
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

                // The intensity ramps linearly over the charge duration up to the configured
                // intensity, and is capped at 3 regardless of that setting.
                statueLight.intensity = Mathf.Min(3f, self.chargingStopwatch * (Configs.laserLightIntensity / EntityStates.PrimeMeridian.LunarGazeLaserCharge.duration));
            }
        }

        private void OnLaserFireEnter(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_OnEnter orig, LunarGazeLaserFire self)
        {
            if (self.characterBody)
            {
                self.attackSpeedStat = self.characterBody.attackSpeed;
                self.damageStat = self.characterBody.damage;
                self.critStat = self.characterBody.crit;
                self.moveSpeedStat = self.characterBody.moveSpeed;
            }
            Util.PlaySound(self.playAttackSoundString, MeridianEventTriggerInteraction.instance.arenaCenter.gameObject);

            if (self.isAuthority)
            {
                self.characterBody.RecalculateStats();
            }

            if ((bool)self.GetAimAnimator())
            {
                self.GetAimAnimator().enabled = true;
            }

            self.meridianStatueHeadObject = self.gameObject;
            self.meridianStatueHeadTransform = self.meridianStatueHeadObject.transform;

            MeshRenderer eye = MeridianEventTriggerInteraction.instance.colossusHeadEyeMeshRenderer.GetComponent<MeshRenderer>();

            self.currentEyeColor = eye.material.GetColor("_Color");
            self.currentEyeEmissionColor = eye.material.GetColor("_EmColor");

            IEnumerable<HurtBox> hurtBoxes;
            if ((bool)self.meridianStatueHeadTransform)
            {
                ChildLocator component = self.meridianStatueHeadTransform.GetComponent<ChildLocator>();
                if ((bool)component)
                {
                    self.muzzleTransform = component.FindChild("HeadMuzzleLaser");
                }
            }
            if ((bool)self.burstEffectPrefab)
            {
                GameObject.Instantiate((GameObject)self.burstEffectPrefab, self.muzzleTransform.position, self.muzzleTransform.rotation).transform.parent = self.muzzleTransform;
            }
            // The arena centre is used instead of a transform on the statue.
            self.laserTargetStartTransform = MeridianEventTriggerInteraction.instance.arenaCenter;
            self.aimRay = new Ray(self.meridianStatueHeadTransform.position, self.meridianStatueHeadTransform.forward);
            self.enemyFinder = new BullseyeSearch();
            if ((bool)self.characterBody)
            {
                self.enemyFinder.viewer = self.characterBody;
            }
            self.enemyFinder.maxDistanceFilter = self.maxDistance;
            self.enemyFinder.maxAngleFilter = self.lockOnAngle;
            self.enemyFinder.searchOrigin = self.aimRay.origin;
            self.enemyFinder.searchDirection = self.aimRay.direction;
            self.enemyFinder.filterByLoS = false;
            self.enemyFinder.sortMode = BullseyeSearch.SortMode.Angle;
            self.enemyFinder.teamMaskFilter = TeamMask.allButNeutral;
            if ((bool)self.teamComponent)
            {
                self.enemyFinder.teamMaskFilter.RemoveTeam(self.teamComponent.teamIndex);
            }

            if (statueLight != null)
            {
                statueLight.intensity = Configs.laserLightIntensity;
            }

            self.enemyFinder.searchOrigin = self.aimRay.origin;
            self.enemyFinder.searchDirection = self.aimRay.direction;
            // These searches replace the base angle and distance limits so every player in the
            // arena is picked up, whatever direction the head faces.
            self.enemyFinder.maxAngleFilter = 270f;
            self.enemyFinder.maxDistanceFilter = 9999f;
            self.enemyFinder.filterByLoS = false;
            self.enemyFinder.RefreshCandidates();

            hurtBoxes = self.enemyFinder.GetResults();

            laserTargets = new List<LaserTargetInfo2>();
            foreach (HurtBox item in hurtBoxes)
            {
                if (!item.healthComponent)
                {
                    continue;
                }

                CharacterBody targetBody = item.healthComponent.gameObject.GetComponent<CharacterBody>();

                if (!targetBody)
                {
                    continue;
                }

                // Only player-controlled bodies get lasers. The checks ensure the muzzle and both
                // prefabs exist before anything is instantiated.
                if (targetBody.isPlayerControlled && (bool)self.muzzleTransform && (bool)self.laserPrefab && (bool)laserAimPrefab)
                {
                    LaserTargetInfo2 laserTargetInfo = new LaserTargetInfo2();

                    // decent laser
                    laserTargetInfo.laserEffect = GameObject.Instantiate(laserAimPrefab, self.muzzleTransform.position, self.muzzleTransform.rotation);
                    Main.SetAlpha(laserTargetInfo.laserEffect, 0.5f);
                    // actual laser
                    laserTargetInfo.laserEffect2 = GameObject.Instantiate((GameObject)self.laserPrefab, self.muzzleTransform.position, self.muzzleTransform.rotation);

                    // Both effects are parented to the muzzle so they follow the head's movement.
                    laserTargetInfo.laserEffect.transform.parent = self.muzzleTransform;
                    laserTargetInfo.laserEffect2.transform.parent = self.muzzleTransform;

                    ChildLocator componentInChildren2 = laserTargetInfo.laserEffect.GetComponent<ChildLocator>();
                    laserTargetInfo.laserEffectEnd = componentInChildren2.FindChild("LaserEnd");

                    Util.PlaySound(self.playLoopSoundString, laserTargetInfo.laserEffectEnd.gameObject);

                    // Each target starts on the aiming beam. The damaging laser stays hidden until
                    // ten stacks.
                    laserTargetInfo.laserEffect2.SetActive(false);
                    laserTargetInfo.laserActive = false;
                    laserTargetInfo.hurtbox = item;
                    laserTargetInfo.body = targetBody;
                    // The lock-on lerp starts from the arena centre, so beams sweep out from there
                    // toward each player.
                    laserTargetInfo.lastLockedOnPosition = self.laserTargetStartTransform.transform.position;

                    laserTargets.Add(laserTargetInfo);
                }
                else continue;
            }
        }

        private void OnLaserFireUpdate(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_FixedUpdate orig, LunarGazeLaserFire self)
        {
            orig(self);

            if (statueLight != null)
            {
                if (statueLight.enabled && FPSCounter.currentFPS < Configs.laserLightAutoDisable)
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
                    statueLight.intensity = Mathf.Max(Configs.laserLightIntensity * ((self.windDownDuration - self.windDownStopwatch) / self.windDownDuration), 0f);
                }
            }

            foreach (LaserTargetInfo2 laserTargetInfo in laserTargets)
            {
                if ((bool)laserTargetInfo.laserEffect && (bool)laserTargetInfo.laserEffect2 && (bool)laserTargetInfo.body)
                {
                    if (!laserTargetInfo.isLockOnDelayComplete)
                    {
                        // The beam fades from 0.5 toward the 0.05 floor as the state stopwatch
                        // rises. At stopwatch 0.75 the value is 0.5 - 0.5 = 0, so the floor
                        // applies.
                        float r = Mathf.Max(0.05f, 0.5f - (self.stopwatch / (self.stopwatch + 0.75f)));
                        Main.SetAlpha(laserTargetInfo.laserEffect, r);
                    }
                    else
                    {
                        // Visuals are only touched when the stack count changes, so a steady count
                        // costs nothing per tick.
                        if (laserTargetInfo.debuffTracker != laserTargetInfo.body.GetBuffCount(LaserTargetDebuff))
                        {

                            laserTargetInfo.debuffTracker = laserTargetInfo.body.GetBuffCount(LaserTargetDebuff);
                            if (!laserTargetInfo.laserActive)
                            {
                                // The alpha grows with the square of the stack count. At 5 stacks
                                // it is 0.05 + 0.25 = 0.30, and at 9 stacks it is 0.86.
                                float r = 0.05f + (laserTargetInfo.debuffTracker * laserTargetInfo.debuffTracker * 0.01f);
                                Main.SetAlpha(laserTargetInfo.laserEffect, r);
                            }

                            // Ten stacks is the threshold that turns the aiming beam into the
                            // damaging laser. It is only checked when the stack count changed this
                            // tick.
                            if (!laserTargetInfo.laserActive && laserTargetInfo.body.HasBuff(LaserTargetDebuff) && laserTargetInfo.body.GetBuffCount(LaserTargetDebuff) >= 10)
                            {
                                // A target that is parrying when the threshold is reached gets a
                                // zero-damage parry proc. Its stacks are cleared instead of the
                                // laser firing.
                                if (laserTargetInfo.body.HasBuff(DLC3Content.Buffs.Parrying))
                                {
                                    DamageInfo parryCounter = new DamageInfo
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
                                    laserTargetInfo.body.healthComponent.ProcParry(parryCounter);
                                    // Setting the count to zero means the tracker differs on the
                                    // next tick, so the alpha ramp restarts from the bottom.
                                    laserTargetInfo.body.SetBuffCount(LaserTargetDebuff.buffIndex, 0);
                                }
                                else
                                {
                                    laserTargetInfo.laserActive = true;
                                    laserTargetInfo.laserEffect2.SetActive(value: true);
                                    // The damaging laser takes over the aiming beam's pose.
                                    // laserEffectEnd is re-pointed so later aim updates move the
                                    // visible object's end.
                                    laserTargetInfo.laserEffect2.transform.position = laserTargetInfo.laserEffect.transform.position;
                                    laserTargetInfo.laserEffect2.transform.rotation = laserTargetInfo.laserEffect.transform.rotation;
                                    ChildLocator componentInChildren2 = laserTargetInfo.laserEffect2.GetComponent<ChildLocator>();
                                    laserTargetInfo.laserEffectEnd = componentInChildren2.FindChild("LaserEnd");
                                    laserTargetInfo.laserEffect.SetActive(value: false);
                                }
                            }
                            else if (laserTargetInfo.laserActive && laserTargetInfo.body.GetBuffCount(LaserTargetDebuff) < 10)
                            {
                                laserTargetInfo.laserActive = false;
                                laserTargetInfo.laserEffect.SetActive(value: true);
                                // This is the same handoff in reverse. laserEffectEnd must follow
                                // the active effect, or the aim code would move a hidden object.
                                laserTargetInfo.laserEffect.transform.position = laserTargetInfo.laserEffect2.transform.position;
                                laserTargetInfo.laserEffect.transform.rotation = laserTargetInfo.laserEffect2.transform.rotation;
                                ChildLocator componentInChildren2 = laserTargetInfo.laserEffect.GetComponent<ChildLocator>();
                                laserTargetInfo.laserEffectEnd = componentInChildren2.FindChild("LaserEnd");
                                laserTargetInfo.laserEffect2.SetActive(value: false);
                            }
                        }
                    }
                }
                else continue;
            }
        }

        /// <summary>
        /// The light is switched off on exit. The next charge re-enables it only if the config
        /// allows and the frame-rate limit has not been reached.
        /// </summary>
        private void OnLaserFireExit(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_OnExit orig, LunarGazeLaserFire self)
        {
            if (statueLight != null)
            {
                statueLight.intensity = 0f;
                statueLight.enabled = false;
            }

            // Every tracked effect is destroyed here, including ones whose target has died,
            // because the list is rebuilt on the next fire state.
            foreach (LaserTargetInfo2 laserTargetInfo in laserTargets)
            {
                Util.PlaySound(self.stopLoopSoundString, laserTargetInfo.laserEffectEnd.gameObject);
                EntityStates.EntityState.Destroy(laserTargetInfo.laserEffect);
                EntityStates.EntityState.Destroy(laserTargetInfo.laserEffect2);
            }
        }

        private void OnLaserFireTarget(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_UpdateTargettingLasers orig, LunarGazeLaserFire self)
        {
            // These values are re-applied every targeting update, overriding the base state's
            // settings. Phase 3 locks on faster.
            self.lockOnDelayDuration = 1f;
            // A bullet fires whenever fireStopwatch passes 1 / fireFrequency, which equals
            // laserTickRate seconds.
            self.fireFrequency = 1f / Configs.laserTickRate;
            self.lunarRuinProcChancePerBullet = 100f;
            self.duration = Main.hardMode ? Configs.thunderLaserDuration : Configs.laserDuration;

            if (currentPhase == 3)
            {
                self.lockOnDelayDuration = 0.75f;
            }

            foreach (LaserTargetInfo2 laserTargetInfo in laserTargets)
            {
                Vector3 vector3;
                if ((bool)laserTargetInfo.body && laserTargetInfo.body.GetVisibilityLevel(self.characterBody) >= VisibilityLevel.Visible)
                {
                    vector3 = laserTargetInfo.hurtbox.transform.position;
                }
                else
                {
                    // When the target is not visible, the beam holds at its current end point and
                    // the lock-on restarts. Regaining sight sweeps it back in over
                    // lockOnDelayDuration.
                    laserTargetInfo.lastLockedOnPosition = laserTargetInfo.laserEffectEnd.transform.position;
                    laserTargetInfo.isLockOnDelayComplete = false;
                    laserTargetInfo.lockOnStopwatch = 0f;
                    vector3 = laserTargetInfo.lastLockedOnPosition;
                }
                if (!laserTargetInfo.isLockOnDelayComplete)
                {
                    laserTargetInfo.lockOnStopwatch += self.GetDeltaTime();
                    float num = laserTargetInfo.lockOnStopwatch / self.lockOnDelayDuration;
                    // The squared progress eases the sweep in. Halfway through the delay the beam
                    // has covered a quarter of the distance.
                    float num2 = num * num;
                    vector3 = Vector3.Lerp(laserTargetInfo.lastLockedOnPosition, vector3, Mathf.Min(num2, 1f));
                    laserTargetInfo.isLockOnDelayComplete = num >= 1f;
                }
                else
                {
                    laserTargetInfo.lastLockedOnPosition = vector3;
                }
                Vector3 normalized = (vector3 - self.muzzleTransform.position);
                Ray aimRay = new Ray(self.muzzleTransform.position, normalized);
                if (!laserTargetInfo.laserActive && (bool)laserTargetInfo.laserEffect && (bool)laserTargetInfo.body && (bool)laserTargetInfo.body.transform)
                {
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, aimRay, out RaycastHit hitInfo, self.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector3 = hitInfo.point;
                    }
                    else
                    {
                        vector3 = laserTargetInfo.body.transform.position;
                    }
                    float num3 = (vector3 - self.muzzleTransform.position).magnitude;
                    float num4 = (laserTargetInfo.body.transform.position - self.muzzleTransform.position).magnitude;
                    // A hit more than 2 units beyond the target body means the ray missed the
                    // player. The beam is then pinned to the body instead of the wall behind.
                    if (num3 > num4 + 2f)
                    {
                        vector3 = laserTargetInfo.body.transform.position;
                    }
                    laserTargetInfo.laserEffect.transform.rotation = Util.QuaternionSafeLookRotation(vector3 - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = vector3;
                }
                if (laserTargetInfo.laserActive && (bool)laserTargetInfo.laserEffect2 && (bool)laserTargetInfo.body && (bool)laserTargetInfo.body.transform)
                {
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, aimRay, out RaycastHit hitInfo2, self.maxDistance, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector3 = hitInfo2.point;
                    }
                    else
                    {
                        vector3 = laserTargetInfo.body.transform.position;
                    }
                    laserTargetInfo.laserEffect2.transform.rotation = Util.QuaternionSafeLookRotation(vector3 - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = vector3;
                }
                // Every target gets a bullet on the same tick.
                if (self.fireStopwatch > 1f / self.fireFrequency)
                {
                    string on = "HeadMuzzleLaser";
                    // The extra 0.1 lets the bullet reach a point that lies exactly on the beam's
                    // end.
                    ModdedFireBullet(self, laserTargetInfo, self.meridianStatueHeadTransform, aimRay, on, (vector3 - aimRay.origin).magnitude + 0.1f, vector3);
                }
            }
        }

        private void OnLaserFireRetract(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_RetractLasers orig, LunarGazeLaserFire self)
        {
            var laserTargetList = laserTargets;
            foreach (var laserTargetInfo in laserTargetList)
            {
                float num = self.windDownStopwatch / self.windDownDuration;
                // The cubic wind-down keeps the beams near their targets early on and pulls them
                // into the muzzle quickly at the end.
                float num2 = num * num * num;
                laserTargetInfo.laserEffectEnd.transform.position = Vector3.Lerp(laserTargetInfo.laserEffectEnd.transform.position, self.muzzleTransform.position, Mathf.Min(num2, 1f));
                Vector3 vector3 = laserTargetInfo.laserEffectEnd.transform.position - self.muzzleTransform.position;
                Vector3 vector2 = laserTargetInfo.laserEffectEnd.transform.position;
                Ray aimRay = new Ray(self.muzzleTransform.position, vector3);
                if (!laserTargetInfo.laserActive && (bool)laserTargetInfo.laserEffect)
                {
                    // The raycast is limited to the current beam length, so retracting beams stop
                    // at walls in front of the muzzle.
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, aimRay, out RaycastHit raycastHit, (vector2 - self.muzzleTransform.position).magnitude, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector2 = raycastHit.point;
                    }
                    laserTargetInfo.laserEffect.transform.rotation = Util.QuaternionSafeLookRotation(vector2 - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = vector2;
                }
                else if (laserTargetInfo.laserActive && (bool)laserTargetInfo.laserEffect2)
                {
                    if (Util.CharacterRaycast(self.meridianStatueHeadObject, aimRay, out RaycastHit raycastHit2, (vector2 - self.muzzleTransform.position).magnitude, LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.UseGlobal))
                    {
                        vector2 = raycastHit2.point;
                    }
                    laserTargetInfo.laserEffect2.transform.rotation = Util.QuaternionSafeLookRotation(vector2 - self.muzzleTransform.position);
                    laserTargetInfo.laserEffectEnd.transform.position = vector2;
                }
                if (self.fireStopwatch > 1f / self.fireFrequency)
                {
                    string on2 = "HeadMuzzleLaser";
                    ModdedFireBullet(self, laserTargetInfo, self.meridianStatueHeadTransform, aimRay, on2, (vector2 - aimRay.origin).magnitude + 0.1f, vector2);
                }
            }
        }

        private void ModdedFireBullet(LunarGazeLaserFire self, LaserTargetInfo2 laserTargetInfo, Transform modelTransform, Ray aimRay, string targetMuzzle, float maxDistance, Vector3 vector)
        {
            DamageTypeCombo combo = default;
            combo.damageType = DamageType.Generic;
            combo.damageTypeExtended = DamageTypeExtended.Generic;
            combo.damageSource = DamageSource.NoneSpecified;

            // Only the authority creates the attacks, which keeps the hits from being duplicated
            // across clients.
            if (self.isAuthority)
            {
                BulletAttack attack = new BulletAttack
                {
                    owner = self.gameObject,
                    weapon = self.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = self.minSpread,
                    maxSpread = self.maxSpread,
                    bulletCount = 1u,
                    damage = Configs.laserDamage * self.damageStat,
                    force = self.force,
                    damageType = combo,
                    muzzleName = targetMuzzle,
                    hitEffectPrefab = (GameObject)self.hitEffectPrefab,
                    procCoefficient = 1f,
                    HitEffectNormal = false,
                    radius = 0.6f,
                    maxDistance = maxDistance,
                    stopperMask = LayerIndex.entityPrecise.mask,
                    hitMask = LayerIndex.CommonMasks.bullet
                };

                // The damage type marks whether this hit comes from the damaging laser or from the
                // aiming beam. The aiming-beam hits are the ones tagged for targeting.
                if (laserTargetInfo.laserActive)
                {
                    attack.AddModdedDamageType(Modules.DamageTypes.stormboundLaser);
                    if ((bool)self.effectPrefab)
                    {
                        EffectManager.SimpleMuzzleFlash((GameObject)self.effectPrefab, self.gameObject, targetMuzzle, transmit: false);
                    }
                }
                else
                    attack.AddModdedDamageType(Modules.DamageTypes.stormboundLaserTargeting);


                attack.Fire();

                // A small blast also goes off at the beam end on every tick, for either beam type.
                // It never hits the statue itself.
                BlastAttack blastAttack = new BlastAttack();

                blastAttack.attacker = self.gameObject;
                blastAttack.damageColorIndex = DamageColorIndex.Bleed;
                blastAttack.baseDamage = 1f;
                blastAttack.radius = 2f;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                blastAttack.procCoefficient = EntityStates.Destructible.LunarRainDeathState.explosionProcCoefficient;
                blastAttack.teamIndex = TeamIndex.Monster;
                blastAttack.damageType = DamageType.AOE;
                blastAttack.position = vector;
                blastAttack.baseForce = 0f;
                blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
                blastAttack.AddModdedDamageType(Modules.DamageTypes.stormboundLaserCrystal);
                blastAttack.Fire();
            }
        }
    }
}
