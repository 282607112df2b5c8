/*
 * Damage orb that flies at 120 units per second and, on arrival, applies the damage from the base
 * class. Targets without the geode regen buff also get the devastator DoT for 420 seconds, a
 * lightning effect sized by blastRadius, and a new skills-disabled screen damage calculator.
 */
using System.Runtime;
using RoR2;
using RoR2.Orbs;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace StormboundFalseSon.Changes
{
    public class StormboundPrimeDevastatorOrb : GenericDamageOrb
    {
        public float blastRadius;
        public GameObject lightningEffectPrefab;
        private const float skillDisableTiming = 3f;
        public override void Begin()
        {
            // Flight time scales with distance: 60 units gives 0.5 seconds.
            base.duration = base.distanceToTarget / 120f;
            // Loaded synchronously every time an orb begins.
            GameObject orbEffectPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC2/FalseSonBoss/PrimeDevastatorLightningOrbEffect.prefab").WaitForCompletion();
            EffectData effectData = new EffectData
            {
                origin = this.origin,
                genericFloat = this.duration,
            };
            effectData.SetHurtBoxReference(this.target);
            EffectManager.SpawnEffect(orbEffectPrefab, effectData, true);
        }

        public override void OnArrival()
        {
            base.OnArrival();
            if (target.healthComponent && target.healthComponent.body)
            {
                CharacterBody body = target.healthComponent.body;
                // Targets with the geode regen buff take only the base damage, and all three extra
                // effects below are skipped.
                if (!body.HasBuff(Main.GeodeRegenBuff))
                {
                    InflictDotInfo inflictDotInfo = new InflictDotInfo
                    {
                        attackerObject = this.attacker,
                        victimObject = body.gameObject,
                        dotIndex = Main.devastatorDotIndex,
                        duration = 420f,
                        damageMultiplier = 1f
                    };
                    DotController.InflictDot(ref inflictDotInfo);

                    EffectManager.SpawnEffect(lightningEffectPrefab, new EffectData
                    {
                        origin = body.corePosition,
                        scale = this.blastRadius,
                    }, true);

                    // Each arrival makes a new calculator, places it on the body and makes it the
                    // health component's screen damage calculator.
                    RoR2.PostProcessing.ScreenDamageCalculatorDisabledSkills disabledSkills = new RoR2.PostProcessing.ScreenDamageCalculatorDisabledSkills();
                    body.screenDamageSkillsDisabled = disabledSkills;
                    target.healthComponent.screenDamageCalculator = body.screenDamageSkillsDisabled;
                }
            }
        }
    }
}
