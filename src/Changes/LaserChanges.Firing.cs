/*
 * Replaces the entry of the lunar gaze laser state and fires its per-player beams.
 * OnLaserFireEnter runs in place of LunarGazeLaserFire.OnEnter and never calls orig, so it alone
 * sets the state's stats, muzzle, aim ray and enemy finder. It then fills laserTargets with one
 * LaserTargetInfo per player-controlled body, each with a half-transparent aiming beam and a
 * hidden damaging laser on the muzzle. ModdedFireBullet takes one target, a ray and an end point,
 * and on the authority fires a bullet tagged by that target's laserActive flag, plus a small blast
 * at the end point.
 */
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
    public partial class LaserChanges
    {
        /// <summary>
        /// MeridianEventTriggerInteraction.instance must exist when this runs, because its
        /// arenaCenter and eye renderer are used directly for the attack sound, the eye colours and
        /// the lock-on start point.
        /// </summary>
        private void OnLaserFireEnter(On.EntityStates.PrimeMeridian.LunarGazeLaserFire.orig_OnEnter orig, LunarGazeLaserFire self)
        {
            // Without a body, the four stat fields keep whatever values the state already had.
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

            if (self.GetAimAnimator())
            {
                self.GetAimAnimator().enabled = true;
            }

            // The head is the state's own object, so every head position and direction used below
            // comes from this object's transform.
            self.meridianStatueHeadObject = self.gameObject;
            self.meridianStatueHeadTransform = self.meridianStatueHeadObject.transform;

            MeshRenderer eye = MeridianEventTriggerInteraction.instance.colossusHeadEyeMeshRenderer.GetComponent<MeshRenderer>();

            // In Unity, reading material rather than sharedMaterial gives this renderer its own
            // material instance, and both colours are read from it.
            self.currentEyeColor = eye.material.GetColor("_Color");
            self.currentEyeEmissionColor = eye.material.GetColor("_EmColor");

            IEnumerable<HurtBox> hurtBoxes;
            if (self.meridianStatueHeadTransform)
            {
                ChildLocator childLocator = self.meridianStatueHeadTransform.GetComponent<ChildLocator>();
                // With no ChildLocator, muzzleTransform is left as it was. A locator without the
                // "HeadMuzzleLaser" child gives null, and the target loop below then makes no
                // beams.
                if (childLocator)
                {
                    self.muzzleTransform = childLocator.FindChild("HeadMuzzleLaser");
                }
            }
            if (self.burstEffectPrefab)
            {
                // The burst effect is parented to the muzzle, so it moves with the head after it
                // spawns.
                GameObject.Instantiate(self.burstEffectPrefab, self.muzzleTransform.position, self.muzzleTransform.rotation).transform.parent = self.muzzleTransform;
            }
            // The arena centre is used instead of a transform on the statue.
            self.laserTargetStartTransform = MeridianEventTriggerInteraction.instance.arenaCenter;
            // The ray starts at the head and points along its forward axis, and the enemy search
            // below starts from it.
            self.aimRay = new Ray(self.meridianStatueHeadTransform.position, self.meridianStatueHeadTransform.forward);
            self.enemyFinder = new BullseyeSearch();
            if (self.characterBody)
            {
                self.enemyFinder.viewer = self.characterBody;
            }
            self.enemyFinder.maxDistanceFilter = self.maxDistance;
            self.enemyFinder.maxAngleFilter = self.lockOnAngle;
            self.enemyFinder.searchOrigin = self.aimRay.origin;
            self.enemyFinder.searchDirection = self.aimRay.direction;
            self.enemyFinder.filterByLoS = false;
            self.enemyFinder.sortMode = BullseyeSearch.SortMode.Angle;
            // The mask holds every team but neutral, less the state's own team. On the Monster
            // team, for example, it keeps Player and the other teams but drops Monster and
            // Neutral.
            self.enemyFinder.teamMaskFilter = TeamMask.allButNeutral;
            if (self.teamComponent)
            {
                self.enemyFinder.teamMaskFilter.RemoveTeam(self.teamComponent.teamIndex);
            }

            if (statueLight != null)
            {
                // The intensity is set from Configs.laserLightIntensity at each entry, so a
                // changed config value takes effect on the next firing.
                statueLight.intensity = Configs.laserLightIntensity;
            }

            self.enemyFinder.searchOrigin = self.aimRay.origin;
            self.enemyFinder.searchDirection = self.aimRay.direction;
            // These searches replace the base angle and distance limits so every player in the
            // arena is picked up, whatever direction the head faces.
            self.enemyFinder.maxAngleFilter = 270f;
            self.enemyFinder.maxDistanceFilter = 9999f;
            self.enemyFinder.filterByLoS = false;
            // RefreshCandidates must come after every filter setting, because GetResults reads the
            // candidates it gathered. With SortMode.Angle the results, and so laserTargets, are
            // ordered by angle from the head's forward axis.
            self.enemyFinder.RefreshCandidates();

            hurtBoxes = self.enemyFinder.GetResults();

            // The list is rebuilt on each entry, so only bodies found by this search get beams.
            laserTargets = new List<LaserTargetInfo>();
            foreach (HurtBox hurtBox in hurtBoxes)
            {
                // A hurt box with no health component, or whose health object has no
                // CharacterBody, is skipped and gets no beam.
                if (!hurtBox.healthComponent)
                {
                    continue;
                }

                CharacterBody targetBody = hurtBox.healthComponent.gameObject.GetComponent<CharacterBody>();

                if (!targetBody)
                {
                    continue;
                }

                // Only player-controlled bodies get lasers. The checks ensure the muzzle and both
                // prefabs exist before anything is instantiated.
                if (targetBody.isPlayerControlled && self.muzzleTransform && self.laserPrefab && laserAimPrefab)
                {
                    LaserTargetInfo laserTargetInfo = new LaserTargetInfo();

                    // decent laser
                    laserTargetInfo.laserEffect = GameObject.Instantiate(laserAimPrefab, self.muzzleTransform.position, self.muzzleTransform.rotation);
                    Main.SetAlpha(laserTargetInfo.laserEffect, 0.5f);
                    // actual laser
                    laserTargetInfo.damagingLaserEffect = GameObject.Instantiate(self.laserPrefab, self.muzzleTransform.position, self.muzzleTransform.rotation);

                    // Both effects are parented to the muzzle so they follow the head's movement.
                    laserTargetInfo.laserEffect.transform.parent = self.muzzleTransform;
                    laserTargetInfo.damagingLaserEffect.transform.parent = self.muzzleTransform;

                    ChildLocator childLocator = laserTargetInfo.laserEffect.GetComponent<ChildLocator>();
                    // laserAimPrefab must carry a ChildLocator with a "LaserEnd" child. The loop
                    // sound is played on that child, so the sound follows the beam's end.
                    laserTargetInfo.laserEffectEnd = childLocator.FindChild("LaserEnd");

                    Util.PlaySound(self.playLoopSoundString, laserTargetInfo.laserEffectEnd.gameObject);

                    // Each target starts on the aiming beam. The damaging laser stays hidden until
                    // ten stacks.
                    laserTargetInfo.damagingLaserEffect.SetActive(false);
                    // laserActive set to false marks the target as still on the aiming beam, and
                    // ModdedFireBullet reads the same flag to choose the damage type.
                    laserTargetInfo.laserActive = false;
                    laserTargetInfo.hurtbox = hurtBox;
                    laserTargetInfo.body = targetBody;
                    // The lock-on lerp starts from the arena centre, so beams sweep out from there
                    // toward each player.
                    laserTargetInfo.lastLockedOnPosition = self.laserTargetStartTransform.transform.position;

                    laserTargets.Add(laserTargetInfo);
                }
                else continue;
            }
        }

        /// <summary>
        /// Damage per bullet is Configs.laserDamage times damageStat: a config value of 2 and a
        /// damageStat of 12 give 24 per bullet. The blast at endPosition has a fixed base damage of
        /// 1 and does not scale with either.
        /// </summary>
        private void ModdedFireBullet(LunarGazeLaserFire self, LaserTargetInfo laserTargetInfo, Transform modelTransform, Ray aimRay, string targetMuzzle, float maxDistance, Vector3 endPosition)
        {
            // The base damage values are plain Generic and NoneSpecified, so only the modded
            // damage types added below tell these hits apart.
            DamageTypeCombo combo = default;
            combo.damageType = DamageType.Generic;
            combo.damageTypeExtended = DamageTypeExtended.Generic;
            combo.damageSource = DamageSource.NoneSpecified;

            // Only the authority creates the attacks, which keeps the hits from being duplicated
            // across clients.
            if (self.isAuthority)
            {
                // This is one bullet of radius 0.6, capped at maxDistance. entityPrecise in the
                // stopper mask makes it stop at the first body it hits instead of passing through.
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
                    hitEffectPrefab = self.hitEffectPrefab,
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
                    if (self.effectPrefab)
                    {
                        // With transmit false, the muzzle flash is spawned only on this machine,
                        // and only on ticks where the target's damaging laser is active.
                        EffectManager.SimpleMuzzleFlash(self.effectPrefab, self.gameObject, targetMuzzle, transmit: false);
                    }
                }
                else
                    attack.AddModdedDamageType(Modules.DamageTypes.stormboundLaserTargeting);


                // Fire comes after the damage type is added, so every hit from this bullet carries
                // the tag.
                attack.Fire();

                // A small blast also goes off at the beam end on every tick, for either beam type.
                // It never hits the statue itself.
                BlastAttack blastAttack = new BlastAttack();

                // The blast has base damage 1, radius 2 and no falloff. Its team is fixed to
                // Monster rather than taken from the state's team component.
                blastAttack.attacker = self.gameObject;
                blastAttack.damageColorIndex = DamageColorIndex.Bleed;
                blastAttack.baseDamage = 1f;
                blastAttack.radius = 2f;
                blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                // The proc coefficient is read from the static
                // LunarRainDeathState.explosionProcCoefficient on each tick, so any change to that
                // field changes this blast too.
                blastAttack.procCoefficient = EntityStates.Destructible.LunarRainDeathState.explosionProcCoefficient;
                blastAttack.teamIndex = TeamIndex.Monster;
                blastAttack.damageType = DamageType.AOE;
                blastAttack.position = endPosition;
                blastAttack.baseForce = 0f;
                blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
                // The crystal tag is added to every blast, whichever beam the tick came from.
                blastAttack.AddModdedDamageType(Modules.DamageTypes.stormboundLaserCrystal);
                blastAttack.Fire();
            }
        }
    }
}
