/*
 * Builds the mod's visual effect prefabs by cloning game assets loaded through Addressables,
 * recoloring them and tuning their lifetimes, then stores each result in static fields on the
 * change classes. RegisterEffects is the entry point: each builder calls CloneObject or
 * CloneTracer, which loads the asset synchronously, clones it with PrefabAPI, forces VFXAttributes
 * to always play and skip pooling, optionally recolors it, and wraps it in an EffectDef added to
 * the shared effectDefs list. Builders then edit the clone further, swapping particle-end
 * destruction for fixed timers or stripping lights and flares.
 */
using System;
using System.Collections.Generic;
using EntityStates;
using UnityEngine;
using R2API;
using RoR2;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using RoR2BepInExPack.GameAssetPathsBetter;
using StormboundFalseSon.Changes;
using static StormboundFalseSon.Changes.Main;

namespace StormboundFalseSon.Modules
{
    public static class Effects
    {
        /// <summary>
        /// Runs each builder once and assigns its prefab; a failed asset load makes CloneObject or
        /// CloneTracer return null, and the builder's next component access on that null then
        /// throws.
        /// </summary>
        internal static void RegisterEffects()
        {
            FireGoldLaser.tracerEffectPrefab = CreateAurelioniteTracer();
            CoreChanges.lightningWarningEffect = CreateLightningWarning();
            StormboundKnockbackManager.chargePrefab = CreateKnockbackWarning();
            FalseSonChanges.rainWarningPrefab = CreateRainWarning();
            FalseSonChanges.rainOverchargePrefab = CreateOverchargeWarning();
            
            FalseSonChanges.lunarSpikeExplosion = CreateCrystalExplosion();
            FalseSonChanges.StormboundHardModeController.shockwaveWarningPrefab = CreateShockwaveWarning();
            FalseSonChanges.fissureCirclePrefab = CreateFissureWarning();
            FalseSonChanges.warningPrefab = CreateEyeFlash();
        }

        private static GameObject CreateHalcyoniteTether()
        {
            var effect = CloneObject("RoR2/DLC2/Elites/EliteBead/EliteBeadTether.prefab", "StormboundTetherEffect", new Color(1f, 1f, 0f, 1f), new Color(1f, 1f, 0f, 1f), 1f, 1000f);
            return effect;
        }

        private static GameObject CreateCrystalExplosion()
        {
            // recolor is false, so the colors, scale and temperature passed here are ignored and
            // the clone keeps the source look.
            var effect = CloneObject("RoR2/Base/Vagrant/VagrantTrackingBombExplosion.prefab", "StormboundCrystalExplosionEffect", new Color(1f, 0f, 0.4f, 1f), new Color(1f, 0f, 0.4f, 1f), 1f, 1000f, false, "", false, false, false);
            // With applyScale set, the spawned effect takes the scale given in its effect data.
            effect.GetComponent<EffectComponent>().applyScale = true;
            return effect;
        }

        private static GameObject CreateOverchargeWarning()
        {
            var effect = CloneObject("RoR2/DLC2/FalseSonBoss/LunarRainExplosionWarningVFX.prefab", "StormboundOverchargeWarningEffect", new Color(1f, 0f, 0.25f, 1f), new Color(1f, 0f, 0.25f, 1f), 1f, 1000f);
            effect.GetComponent<EffectComponent>().applyScale = true;

            // Removing particle-end destruction leaves the object's lifetime to timers alone.
            var oldDestroyParticleComponent = effect.GetComponent<DestroyOnParticleEnd>();
            if (oldDestroyParticleComponent != null)
            {
                UnityEngine.Object.Destroy(oldDestroyParticleComponent);
            }

            // This is a second DestroyOnTimer beside the 6-second one added during cloning;
            // whichever expires first destroys the object, e.g. with crystalTimer 2 this one fires
            // at 2.3 s.
            var timer = effect.AddComponent<DestroyOnTimer>();
            timer.duration = Configs.crystalTimer + 0.3f;

            return effect;
        }

        private static GameObject CreateRainWarning()
        {
            // recolor is false here too, so the source prefab's colors stay.
            var effect = CloneObject("RoR2/DLC2/FalseSonBoss/LunarRainExplosionWarningVFX.prefab", "StormboundRainWarningEffect", new Color(1f, 0f, 0.4f, 1f), new Color(1f, 0f, 0.4f, 1f), 1f, 1000f, false, "", false, false, false);
            effect.GetComponent<EffectComponent>().applyScale = true;

            var oldDestroyParticleComponent = effect.GetComponent<DestroyOnParticleEnd>();
            if (oldDestroyParticleComponent != null)
            {
                UnityEngine.Object.Destroy(oldDestroyParticleComponent);
            }

            var timer = effect.AddComponent<DestroyOnTimer>();
            // Lasts 0.2 s past Configs.crystalTimer, 0.1 s shorter than the overcharge warning.
            timer.duration = Configs.crystalTimer + 0.2f;

            return effect;
        }

        private static GameObject CreateKnockbackWarning()
        {
            var effect = CloneObject("RoR2/DLC2/FalseSonBoss/LunarRainExplosionWarningVFX.prefab", "StormboundKnockbackWarningEffect", new Color(1f, 0f, 0.4f, 1f), new Color(1f, 0f, 0.4f, 1f), 1f, 1000f, false, "", false, false, false);
            effect.GetComponent<EffectComponent>().applyScale = true;
            // Unlike the other builders, this removes particle-end destruction from every child,
            // not just the root.
            var destroyScripts = effect.GetComponentsInChildren<DestroyOnParticleEnd>();
            foreach (var destroyScript in destroyScripts)
            {
                GameObject.Destroy(destroyScript);
            }
            // Cloning already attached a timer, so this normally reuses it and shortens it from 6
            // s to 1 s instead of adding another.
            var timer = effect.GetComponent<DestroyOnTimer>();
            if (timer == null)
            {
                timer = effect.AddComponent<DestroyOnTimer>();
            }
            timer.duration = 1f;
            // A component's ToString includes its game object name and type name, so this matches
            // either; only the matching component is destroyed, not its game object.
            foreach (var flare in effect.GetComponentsInChildren(typeof(Component)))
            {
                if (flare.ToString().Contains("Point light") || flare.ToString().Contains("Flare"))
                {
                    GameObject.Destroy(flare);
                }
            }
            return effect;
        }

        private static GameObject CreateShockwaveWarning()
        {
            var effect = CloneObject("RoR2/DLC2/FalseSonBoss/LunarRainExplosionWarningVFX.prefab", "StormboundShockwaveWarningEffect", new Color(1f, 0f, 0.25f, 1f), new Color(1f, 0f, 0.25f, 1f), 1f, 1000f);
            effect.GetComponent<EffectComponent>().applyScale = true;

            var oldDestroyParticleComponent = effect.GetComponent<DestroyOnParticleEnd>();
            if (oldDestroyParticleComponent != null)
            {
                UnityEngine.Object.Destroy(oldDestroyParticleComponent);
            }

            // Adds a 3-second timer alongside the 6-second one from cloning, so the 3-second one
            // ends the effect.
            var timer = effect.AddComponent<DestroyOnTimer>();
            timer.duration = 3f;
            foreach(var flare in effect.GetComponentsInChildren(typeof(Component)))
            {
                if(flare.ToString().Contains("Point light") || flare.ToString().Contains("Flare"))
                {
                    GameObject.Destroy(flare);
                }
            }

            
            return effect;
        }

        private static GameObject CreateFissureWarning()
        {
            // overrideEffect is true, so cloning rewrites the existing EffectComponent: applyScale
            // on, positioned at the referenced transform, not parented, and the sound name
            // replaced.
            var effect = CloneObject("RoR2/DLC2/FalseSonBoss/LunarRainExplosionWarningVFX.prefab", "StormboundFissureWarningEffect", new Color(1f, 0f, 0.25f, 1f), new Color(1f, 0f, 0.25f, 1f), 1f, 1000f, true, "", false, true, true);
            effect.GetComponent<EffectComponent>().applyScale = true;
            var oldDestroyParticleComponent = effect.GetComponent<DestroyOnParticleEnd>();
            if (oldDestroyParticleComponent != null)
            {
                UnityEngine.Object.Destroy(oldDestroyParticleComponent);
            }

            var timer = effect.AddComponent<DestroyOnTimer>();
            // The 6-second timer from cloning stays attached next to this 99-second one.
            timer.duration = 99f;
            foreach (var flare in effect.GetComponentsInChildren(typeof(Component)))
            {
                if (flare.ToString().Contains("Point light") || flare.ToString().Contains("Flare"))
                {
                    GameObject.Destroy(flare);
                }
            }
            var effectComponent = effect.GetComponent<EffectComponent>();
            effectComponent.soundName = "";

            return effect;
        }

        private static GameObject CreateEyeFlash()
        {
            // colorTemp of 0 makes Recolor turn off color temperature on every light, so lights
            // use the plain yellow color.
            var effect = CloneObject(RoR2_DLC2_FalseSon.OmniImpactVFXLunarStakeTerrain_prefab, "StormboundEyeFlashEffect", new Color(1f, 1f, 0f, 1f), new Color(1f, 1f, 0f, 1f), 1f, 0f);
            effect.GetComponent<EffectComponent>().applyScale = true;
            return effect;
        }

        private static GameObject CreateLightningWarning()
        {
            // colorMesh is false, so mesh renderers keep their materials; only lines, particles
            // and lights take the half-transparent orange.
            var effect = CloneObject("RoR2/DLC2/meridian/DisableSkillsLightning/LightningStrikePredictionEffect.prefab", "StormboundLightningPredictionEffect", new Color(1f, 0.4f, 0f, 0.5f), new Color(1f, 0.5f, 0f, 1f), 1f, 1000f, false);

            // Destroys whole child game objects that match, not just the component, so every
            // component on them goes too.
            foreach (var component in effect.GetComponentsInChildren(typeof(Component)))
            {
                if (component.ToString().Contains("LightningRibbon") || component.ToString().Contains("GlowGradient"))
                {
                    GameObject.Destroy(component.gameObject);
                }
            }
            return effect;
        }

        private static GameObject CreateAurelioniteTracer()
        {
            // widthMult 2 doubles each line renderer's width, particle start size and light scale.
            var tracer = CloneTracer("RoR2/Base/Huntress/TracerHuntressSnipe.prefab", "TracerStormboundAurelioniteLaser", Color.red, new Color(1f, 0.04f, 0.04f, 1f), 2f);
            // Find returns null when no child has that name, and reading gameObject from it then
            // throws; removing the head leaves the rest of the tracer.
            GameObject.Destroy(tracer.transform.Find("TracerHead").gameObject);
            return tracer;
        }

        /// <summary>
        /// Defaults keep the source colors' lights on plain color, tint meshes, play no sound, skip
        /// parenting, recolor, and leave an existing EffectComponent's settings alone.
        /// </summary>
        private static GameObject CloneObject(string originalObjectName, string newObjectName, Color color1, Color color2, float scaleMult = 1f, float colorTemp = 0f, bool colorMesh = true, string soundName = "", bool parentToTransform = false, bool recolor=true, bool overrideEffect=false)
        {
            // WaitForCompletion blocks until the asset loads, so this runs synchronously during
            // registration.
            var originalObject = Addressables.LoadAssetAsync<GameObject>(originalObjectName).WaitForCompletion();
            if (originalObject == null)
            {
                Log.Warning(originalObjectName + " is null!");
                return null;
            }
            // The clone is a separate prefab under the new name, so edits below leave the game's
            // own asset unchanged.
            var newObject = PrefabAPI.InstantiateClone(originalObject, newObjectName);
            // Because an EffectComponent always exists after this, CreateEffectFromObject only
            // changes its settings when overrideEffect is true.
            if (newObject.GetComponent<EffectComponent>() == null)
            {
                newObject.AddComponent<EffectComponent>();
            }
            // Likewise the VFXAttributes branch in CreateEffectFromObject never runs for objects
            // from here, since one is always present.
            if (newObject.GetComponent<VFXAttributes>() == null)
            {
                newObject.AddComponent<VFXAttributes>();
            }

            // DONT very fucking funny crash!!!!!
            newObject.GetComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            newObject.GetComponent<VFXAttributes>().DoNotPool = true;

            if (recolor)
            {
                Recolor(newObject, color1, color2, scaleMult, colorTemp, colorMesh);
            }
            CreateEffectFromObject(newObject, soundName, parentToTransform, overrideEffect);

            return newObject;
        }

        /// <summary>
        /// A null speed or length keeps the source tracer's value.
        /// </summary>
        private static GameObject CloneTracer(string originalTracerName, string newTracerName, Color color1, Color color2, float widthMult = 1f, float? speed = null, float? length = null)
        {
            var originalTracer = Addressables.LoadAssetAsync<GameObject>(originalTracerName).WaitForCompletion();
            if (originalTracer == null)
            {
                Log.Warning(originalTracerName + " is null!");
                return null;
            }
            var newTracer = PrefabAPI.InstantiateClone(originalTracer, newTracerName);
            
            if (!newTracer.GetComponent<EffectComponent>())
            {
                newTracer.AddComponent<EffectComponent>();
            }
            if (!newTracer.GetComponent<VFXAttributes>())
            {
                newTracer.AddComponent<VFXAttributes>();
            }

            // dont very fucking funny crash!!!!!
            newTracer.GetComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            newTracer.GetComponent<VFXAttributes>().DoNotPool = true;
            if (!newTracer.GetComponent<NetworkIdentity>())
            {
                newTracer.AddComponent<NetworkIdentity>();
            }

            // Assumes the source prefab carries a Tracer component.
            newTracer.GetComponent<Tracer>().speed = speed.HasValue ? speed.Value : newTracer.GetComponent<Tracer>().speed;
            newTracer.GetComponent<Tracer>().length = length.HasValue ? length.Value : newTracer.GetComponent<Tracer>().length;

            // colorTemp is left at 0, so any lights have color temperature turned off.
            Recolor(newTracer, color1, color2, widthMult);
            
            // Goes straight to an EffectDef, so unlike CloneObject the tracer gets no
            // DestroyOnTimer and its EffectComponent settings are untouched.
            CreateAndAddEffectDef(newTracer);
            return newTracer;
        }

        /// <summary>
        /// Private extension method used by both clone helpers to recolor every line renderer,
        /// particle system, light and renderer material under the object.
        /// </summary>
        private static void Recolor(this GameObject thingToColor, Color color1, Color color2, float widthMult = 1f, float colorTemp = 0f, bool colorMesh = true)
        {
            foreach (LineRenderer lineRenderer in thingToColor.GetComponentsInChildren<LineRenderer>())
            {
                lineRenderer.startColor = color1;
                lineRenderer.endColor = color2;
                // Width is only multiplied when the factor differs from 1, avoiding needless
                // writes.
                if (widthMult != 1f)
                {
                    lineRenderer.widthMultiplier *= widthMult;
                }
            }

            foreach (var particle in thingToColor.GetComponentsInChildren<ParticleSystem>())
            {
                var main = particle.main;
                // Reads only the constant value, so a curve or random-range start size becomes a
                // single constant; e.g. constant 0.5 with widthMult 2 gives 1.0.
                main.startSize = new ParticleSystem.MinMaxCurve(main.startSize.constant * widthMult);
                // Replaces any gradient start color with one solid color.
                main.startColor = new ParticleSystem.MinMaxGradient(color1);
                var trails = particle.trails;
                if (trails.enabled)
                {
                    // Trails fade from color1 to color2 over their life, taking each color's alpha
                    // as the alpha key at that end.
                    Gradient gradient = new Gradient();
                    GradientColorKey[] colorKeys = new GradientColorKey[2];
                    colorKeys[0].color = color1;
                    colorKeys[0].time = 0f;
                    colorKeys[1].color = color2;
                    colorKeys[1].time = 1f;
                    GradientAlphaKey[] alphaKeys = new GradientAlphaKey[2];
                    alphaKeys[0].alpha = color1.a;
                    alphaKeys[0].time = 0f;
                    alphaKeys[1].alpha = color2.a;
                    alphaKeys[1].time = 1f;
                    gradient.SetKeys(colorKeys, alphaKeys);
                    trails.colorOverLifetime = new ParticleSystem.MinMaxGradient(gradient);
                }
            }

            foreach (var light in thingToColor.GetComponentsInChildren<Light>())
            {
                // A positive colorTemp turns on temperature mode; zero or negative turns it off so
                // the light uses its plain color.
                if (colorTemp > 0f)
                {
                    light.colorTemperature = colorTemp;
                    light.useColorTemperature = true;
                }
                else
                {
                    light.useColorTemperature = false;
                }
                light.color = color1;
                light.transform.localScale *= widthMult;
            }

            foreach (var renderer in thingToColor.GetComponentsInChildren<ParticleSystemRenderer>())
            {
                // Accessing material gives each renderer its own material instance, so the shared
                // source material is not changed; three common color property names are set so
                // differing shaders all pick up the tint.
                renderer.material.SetColor("_MainColor", color1);
                renderer.material.SetColor("_Color", color1);
                renderer.material.SetColor("_TintColor", color2);
            }

            // Mesh tinting is optional so callers can keep solid geometry in its original colors.
            if (colorMesh)
            {
                foreach (var renderer in thingToColor.GetComponentsInChildren<MeshRenderer>())
                {
                    renderer.material.SetColor("_MainColor", color1);
                    renderer.material.SetColor("_Color", color1);
                    renderer.material.SetColor("_TintColor", color2);
                }
            }
        }
        internal static void AddEffectDef(EffectDef effectDef)
        {
            effectDefs.Add(effectDef);
        }
        /// <summary>
        /// Callers here leave donotPool false; the clone helpers already set DoNotPool on their
        /// own.
        /// </summary>
        internal static EffectDef CreateAndAddEffectDef(GameObject effectPrefab, bool donotPool=false)
        {
            // dont, very funny crash!!!!!
            if (donotPool)
            {
                var vfxAttribute = effectPrefab.GetComponent<VFXAttributes>();
                if (vfxAttribute == null)
                {
                    vfxAttribute = effectPrefab.AddComponent<VFXAttributes>();
                }
                vfxAttribute.DoNotPool = true;
            }

            // Every def made here is appended to effectDefs, including duplicates if the same
            // prefab is passed twice.
            var effectDef = new EffectDef(effectPrefab);
            AddEffectDef(effectDef);
            return effectDef;
        }

        /// <summary>
        /// Gives the clone a 6-second DestroyOnTimer and a NetworkIdentity, then fills
        /// EffectComponent settings only when the component is new or overrideEffect is set, and
        /// registers the EffectDef.
        /// </summary>
        internal static void CreateEffectFromObject(GameObject newEffect, string soundName, bool parentToTransform, bool overrideEffect)
        {
            newEffect.AddComponent<DestroyOnTimer>().duration = 6f;
            newEffect.AddComponent<NetworkIdentity>();

            if (!newEffect.GetComponent<VFXAttributes>())
            {
                var vfxAttributes = newEffect.AddComponent<VFXAttributes>();

                vfxAttributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            }
            var effectComponent = newEffect.GetComponent<EffectComponent>();
            if (!effectComponent)
            {
                effectComponent = newEffect.AddComponent<EffectComponent>();
                effectComponent.applyScale = true;
                // Starts with no effect index on the component.
                effectComponent.effectIndex = EffectIndex.Invalid;
                effectComponent.parentToReferencedTransform = parentToTransform;
                effectComponent.positionAtReferencedTransform = true;
                effectComponent.soundName = soundName;
            }
            else if (overrideEffect)
            {
                effectComponent.applyScale = true;
                effectComponent.effectIndex = EffectIndex.Invalid;
                effectComponent.parentToReferencedTransform = parentToTransform;
                effectComponent.positionAtReferencedTransform = true;
                effectComponent.soundName = soundName;
            }
            CreateAndAddEffectDef(newEffect);
        }

        /// <summary>
        /// Shared by CloneTracer, CreateEffectFromObject and AddEffectDef; grows by one per effect
        /// created.
        /// </summary>
        public static List<EffectDef> effectDefs = new List<EffectDef>();
    }
}
