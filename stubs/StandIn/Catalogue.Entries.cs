// The entries of the stand-in's content catalogue: every Addressables key and LegacyResourcesAPI path that
// src/ loads, each making a template asset with the components and children that src/ reads from it (and
// that the game's code run on its instances needs). Numbers here are the stand-in's own, not the game's.
using System;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using RoR2BepInExPack.GameAssetPathsBetter;

namespace StandIn
{
    public static partial class Catalogue
    {
        static partial void Fill()
        {
            // Sprites (buff icons, ping/inspect icons).
            foreach (string key in new[]
            {
                RoR2_Base_Common.texMovespeedBuffIcon_tif, RoR2_Base_Croco.texBuffRegenBoostIcon_tif,
                RoR2_Base_Common_MiscIcons.texShrineIconOutlined_png, RoR2_DLC2_Elites_EliteAurelionite.texBuffAurelioniteBlessingIcon_png,
                RoR2_DLC2_FalseSon.texEnergizedCoreBuffIcon_png, "RoR2/Base/CritOnUse/texBuffFullCritIcon.tif",
            })
                Add(key, () => new Sprite { name = FileName(key) });

            // Materials.
            foreach (string key in new[]
            {
                RoR2_Base_Common_VFX.matDistortion_mat, RoR2_Base_limbo.matLimboTotem_mat, RoR2_Base_moon2.matMoonbatteryGlassOverlay_mat,
                RoR2_DLC2_meridian_Assets.matPMGold_opt_mat, RoR2_DLC2_meridian_DisableSkillsLightning.matLightningPrediction1_mat,
                RoR2_DLC2_meridian_DisableSkillsLightning.matLightningPrediction2_mat,
            })
                Add(key, () => new Material((Shader)null) { name = FileName(key) });

            // Plain effects: spawned through EffectManager, nothing else read.
            foreach (string key in new[]
            {
                RoR2_Base_Common_VFX.LightningFlash_prefab, RoR2_Base_Titan.ExplosionGolemClap_prefab,
                RoR2_DLC2_Elites_EliteBead.EliteBeadCrystalExplosionVFX_prefab, RoR2_DLC2_FalseSon.MeridiansWillSecondaryLightningImpact_prefab,
                RoR2_DLC2_FalseSonBoss.FalseSonBossLightningNovaSpawn_prefab, "RoR2/Base/Vagrant/VagrantTrackingBombExplosion.prefab",
                "RoR2/DLC2/FalseSonBoss/PrimeDevastatorLightningOrbEffect.prefab", "Prefabs/Effects/ShrineUseEffect",
                "Prefabs/Effects/OrbEffects/BeetleWardOrbEffect",
            })
                Add(key, () => Effect(FileName(key)));

            // Effects whose lights and particles Effects.Recolor recolours.
            Add(RoR2_DLC2_FalseSon.OmniImpactVFXLunarStakeTerrain_prefab, () =>
            {
                GameObject effect = Effect("OmniImpactVFXLunarStakeTerrain");
                Child(effect, "Point light", typeof(Light));
                return effect;
            });
            // LunarRainExplosionWarningVFX: DestroyOnParticleEnd on the root and on a child (removed by the
            // knockback warning), children whose names hold "Point light" and "Flare" (removed by name), a
            // ShakeEmitter; no DestroyOnTimer of its own (Effects adds the 6 s one).
            Add("RoR2/DLC2/FalseSonBoss/LunarRainExplosionWarningVFX.prefab", () =>
            {
                GameObject effect = Effect("LunarRainExplosionWarningVFX");
                effect.AddComponent<DestroyOnParticleEnd>();
                effect.AddComponent<ShakeEmitter>();
                Child(effect, "Ring", typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(DestroyOnParticleEnd));
                Child(effect, "Point light", typeof(Light));
                Child(effect, "Flare", typeof(ParticleSystem));
                return effect;
            });
            // LightningStrikePredictionEffect: children "LightningRibbon" and "GlowGradient" (destroyed by name).
            foreach (string key in new[] { RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikePredictionEffect_prefab })
                Add(key, () =>
                {
                    GameObject effect = Effect("LightningStrikePredictionEffect");
                    Child(effect, "LightningRibbon", typeof(LineRenderer));
                    Child(effect, "GlowGradient", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
                    Child(effect, "Point light", typeof(Light));
                    Child(effect, "Disc", typeof(MeshRenderer));
                    return effect;
                });
            // Lightning impacts: a ShakeEmitter that FalseSonChanges turns off.
            foreach (string key in new[]
            {
                RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikeImpactEffect_prefab,
                RoR2_DLC2_meridian_DisableSkillsLightning.FalseSonLightningStrikeImpactEffect_prefab,
            })
                Add(key, () =>
                {
                    GameObject effect = Effect(FileName(key));
                    effect.AddComponent<ShakeEmitter>();
                    return effect;
                });
            // TracerHuntressSnipe: a Tracer with a line, and a direct child "TracerHead".
            Add("RoR2/Base/Huntress/TracerHuntressSnipe.prefab", () =>
            {
                GameObject tracer = Effect("TracerHuntressSnipe");
                Tracer t = tracer.AddComponent<Tracer>();
                t.speed = 200f;
                t.length = 20f;
                tracer.AddComponent<LineRenderer>();
                Child(tracer, "TracerHead", typeof(ParticleSystem));
                return tracer;
            });
            // Tethers: a line with a BezierCurveLine.
            foreach (string key in new[] { RoR2_DLC2.GoldSiphonTetherVFX_prefab, "RoR2/DLC2/Elites/EliteBead/EliteBeadTether.prefab" })
                Add(key, () =>
                {
                    GameObject tether = GameObject.CreateTemplate(FileName(key));
                    tether.AddComponent<LineRenderer>();
                    tether.AddComponent<BezierCurveLine>();
                    return tether;
                });
            // Laser beams: a line and a ChildLocator naming the beam's end "LaserEnd".
            foreach (string key in new[] { RoR2_Base_Titan.LaserTitanGold_prefab, RoR2_DLC2_FalseSon.FalseSonChargedLaser_prefab })
                Add(key, () =>
                {
                    GameObject laser = GameObject.CreateTemplate(FileName(key));
                    laser.AddComponent<LineRenderer>();
                    Transform end = Child(laser, "LaserEnd", typeof(ParticleSystem)).transform;
                    Locator(laser, ("LaserEnd", end));
                    return laser;
                });

            // Projectiles.
            Add(RoR2_Base_Titan.TitanRockProjectile_prefab, () =>
            {
                GameObject projectile = Projectile("TitanRockProjectile", 30f);
                projectile.AddComponent<ProjectileDirectionalTargetFinder>();
                projectile.AddComponent<ProjectileSteerTowardTarget>();
                ProjectileImpactExplosion explosion = projectile.AddComponent<ProjectileImpactExplosion>();
                explosion.blastRadius = 5f;
                explosion.lifetime = 10f;
                explosion.destroyOnWorld = true;
                explosion.detonateOnEnemy = true;
                explosion.explosionEffect = (GameObject)Load(RoR2_Base_Titan.ExplosionGolemClap_prefab);
                return projectile;
            });
            Add(RoR2_DLC2_FalseSonBoss.PrimeDevastatorProjectile_prefab, () =>
            {
                GameObject projectile = GameObject.CreateTemplate("PrimeDevastatorProjectile");
                projectile.AddComponent<NetworkIdentity>();
                projectile.AddComponent<TeamFilter>();
                projectile.AddComponent<ProjectileController>();
                projectile.AddComponent<ProjectileDamage>();
                projectile.AddComponent<PrimeDevastatorProjectileController>();
                projectile.AddComponent<ProjectileOwnerOrbiter>();
                ProjectileImpactExplosion explosion = projectile.AddComponent<ProjectileImpactExplosion>();
                explosion.blastRadius = 2f;
                explosion.impactOnWorld = false;
                explosion.detonateOnEnemy = true;
                projectile.AddComponent<SphereCollider>().radius = 1.5f;
                return projectile;
            });
            foreach (string key in new[] { RoR2_DLC2_FalseSon.LunarStake_prefab, RoR2_DLC2_FalseSonBoss.LunarSpikeBoss_prefab, RoR2_Base_Brother.BrotherSunderWave__Energized_prefab })
                Add(key, () =>
                {
                    GameObject projectile = Projectile(FileName(key), 40f);
                    ProjectileImpactExplosion explosion = projectile.AddComponent<ProjectileImpactExplosion>();
                    explosion.blastRadius = 3f;
                    explosion.lifetime = 5f;
                    explosion.destroyOnWorld = true;
                    explosion.detonateOnEnemy = true;
                    return projectile;
                });
            // The fissure slam's pillar (a static prefab of the slam state).
            Add("RoR2/DLC2/FalseSonBoss/FissureSlamPillarProjectile.prefab", () => Projectile("FissureSlamPillarProjectile", 20f));

            // The False Son boss bodies (three phases) and their masters.
            Add(RoR2_DLC2_FalseSonBoss.FalseSonBossBody_prefab, () => Body("FalseSonBossBody", "FALSESONBOSS_BODY_NAME", 2000f, 600f, 10f));
            Add(RoR2_DLC2_FalseSonBoss.FalseSonBossBodyLunarShard_prefab, () => Body("FalseSonBossBodyLunarShard", "FALSESONBOSS_BODY_NAME", 2200f, 660f, 10f));
            Add(RoR2_DLC2_FalseSonBoss.FalseSonBossBodyBrokenLunarShard_prefab, () => Body("FalseSonBossBodyBrokenLunarShard", "FALSESONBOSS_BODY_NAME", 2400f, 720f, 10f));
            Add(RoR2_DLC2_FalseSonBoss.FalseSonBossMaster_prefab, () => Master("FalseSonBossMaster",
                "FissureSlam", "TaintedOffering", "Corrupted Paths (Step Brothers)", "LunarGaze", "Lunar Rain", "Chase", "Strafe", "Wander"));
            Add(RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardMaster_prefab, () => Master("FalseSonBossLunarShardMaster",
                "FissureSlam", "SwatAwayPlayers", "Corrupted Paths (Step Brothers)", "Lunar Rain", "LunarGaze", "PrimeDevastator", "Follow Last Known Target", "Chase", "Wander"));
            Add(RoR2_DLC2_FalseSonBoss.FalseSonBossLunarShardBrokenMaster_prefab, () => Master("FalseSonBossLunarShardBrokenMaster",
                "FissureSlam", "SwatAwayPlayers", "Corrupted Paths (Step Brothers)", "Lunar Rain", "LunarGazePlus", "PrimeDevastator", "Follow Last Known Target", "Chase", "Wander"));
            // Aurelionite's master: its drivers include "RechargeRocks"; its body is "TitanGoldBody", its head "MuzzleLaser".
            Add(RoR2_Base_Titan.TitanGoldMaster_prefab, () =>
            {
                GameObject master = Master("TitanGoldMaster", "FireFist", "RechargeRocks", "FireMegaLaser", "Chase", "Wander");
                // This body template is built inside the master's factory and is reachable only
                // through the master's bodyPrefab, since no key of its own is added for it here.
                GameObject body = Body("TitanGoldBody", "TITANGOLD_BODY_NAME", 2100f, 630f, 5f);
                // Its head, 10 m up: the Luster Beam leaves it, and the titan aims from it.
                GameObject head = Child(body.GetComponent<ModelLocator>().modelTransform.gameObject, "MuzzleLaser");
                head.transform.localPosition = new Vector3(0f, 10f, 0f);
                body.GetComponent<CharacterBody>().aimOriginTransform = head.transform;
                // It rises through its spawn state, which sets its stats.
                body.GetComponent<EntityStateMachine>().initialStateType = new SerializableEntityStateType(typeof(EntityStates.TitanMonster.SpawnState));
                master.GetComponent<CharacterMaster>().bodyPrefab = body;
                return master;
            });

            // The lunar rain's crystal: a neutral body (token LUNARRAINSHARD) with a hurt box, a model that
            // flashes, a "Body" machine for its death state, and a KillOnTimer whose duration FalseSonChanges sets.
            Add(RoR2_DLC2_FalseSonBoss.LunarRain_prefab, () =>
            {
                GameObject rain = GameObject.CreateTemplate("LunarRain");
                rain.AddComponent<NetworkIdentity>();
                rain.AddComponent<TeamComponent>().teamIndex = TeamIndex.Neutral;
                CharacterBody body = rain.AddComponent<CharacterBody>();
                body.baseNameToken = "LUNARRAINSHARD_BODY_NAME";
                body.baseMaxHealth = 100f;
                HealthComponent healthComponent = rain.AddComponent<HealthComponent>();
                rain.AddComponent<EntityStateMachine>().customName = "Body";
                GameObject modelBase = Child(rain, "ModelBase");
                GameObject model = Child(modelBase, "mdlLunarRain", typeof(FlashEmission));
                ModelLocator modelLocator = rain.AddComponent<ModelLocator>();
                modelLocator.modelTransform = model.transform;
                modelLocator.modelBaseTransform = modelBase.transform;
                Child(model, "HurtBox", typeof(HurtBox)).GetComponent<HurtBox>().healthComponent = healthComponent;
                rain.AddComponent<KillOnTimer>().duration = 60f;
                return rain;
            });
            // The meridian's lightning strike: a LightningStrikeInstance.
            Add(RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikeInstance_prefab, () =>
            {
                GameObject strike = GameObject.CreateTemplate("LightningStrikeInstance");
                strike.AddComponent<NetworkIdentity>();
                strike.AddComponent<LightningStrikeInstance>();
                return strike;
            });
            foreach (string key in new[]
            {
                "RoR2/DLC2/meridian/DisableSkillsLightning/Default Lightning Pattern.asset",
                "RoR2/DLC2/meridian/DisableSkillsLightning/Default Lightning Pattern_v2.asset",
            })
                Add(key, () =>
                {
                    LightningStrikePattern pattern = ScriptableObject.CreateInstance<LightningStrikePattern>();
                    pattern.name = FileName(key);
                    pattern.timeBetweenIndividualStrikes = 1f;
                    return pattern;
                });

            // Geodes: the interactable (a GeodeController) and the small body of the void fields.
            Add(RoR2_DLC2.Geode_prefab, () =>
            {
                GameObject geode = GameObject.CreateTemplate("Geode");
                geode.AddComponent<NetworkIdentity>();
                geode.AddComponent<GeodeController>();
                geode.AddComponent<EntityStateMachine>().customName = "Body";
                Child(geode, "mdlGeode", typeof(MeshRenderer));
                return geode;
            });
            Add(RoR2_DLC2.MiniGeodeBody_prefab, () =>
            {
                GameObject geode = GameObject.CreateTemplate("MiniGeodeBody");
                geode.AddComponent<NetworkIdentity>();
                geode.AddComponent<TeamComponent>();
                CharacterBody body = geode.AddComponent<CharacterBody>();
                body.baseNameToken = "MINIGEODE_BODY_NAME";
                body.baseMaxHealth = 100f;
                geode.AddComponent<HealthComponent>();
                Child(geode, "Point light", typeof(Light));
                return geode;
            });
            // The large chest: a PurchaseInteraction.
            Add(RoR2_Base_Chest2.Chest2_prefab, () =>
            {
                GameObject chest = GameObject.CreateTemplate("Chest2");
                chest.AddComponent<NetworkIdentity>();
                chest.AddComponent<PurchaseInteraction>();
                Child(chest, "mdlChest2", typeof(MeshRenderer));
                return chest;
            });
            // The artifact code symbols: mesh renderers (the materials are swapped).
            foreach (string key in new[]
            {
                RoR2_Base_ArtifactCompounds.ArtifactCompoundSquareDisplay_prefab, RoR2_Base_ArtifactCompounds.ArtifactCompoundCircleDisplay_prefab,
                RoR2_Base_ArtifactCompounds.ArtifactCompoundTriangleDisplay_prefab, RoR2_Base_ArtifactCompounds.ArtifactCompoundDiamondDisplay_prefab,
            })
                Add(key, () =>
                {
                    GameObject display = GameObject.CreateTemplate(FileName(key));
                    display.AddComponent<MeshRenderer>();
                    Child(display, "mdl", typeof(MeshRenderer));
                    return display;
                });

            // Scene and spawn cards.
            Add(RoR2_DLC2_meridian.meridian_asset, () =>
            {
                SceneDef sceneDef = ScriptableObject.CreateInstance<SceneDef>();
                sceneDef.name = "meridian";
                sceneDef.cachedName = "meridian";
                return sceneDef;
            });
            foreach (string key in new[] { RoR2_DLC2.iscColossusPortal_asset, RoR2_DLC1_PortalVoid.iscVoidPortal_asset })
                Add(key, () =>
                {
                    InteractableSpawnCard card = ScriptableObject.CreateInstance<InteractableSpawnCard>();
                    card.name = FileName(key);
                    // The portal: a networked object the players can enter.
                    card.prefab = GameObject.CreateTemplate(FileName(key).Substring(3));
                    card.prefab.AddComponent<NetworkIdentity>();
                    return card;
                });
            // Character cards: a master (with its inventory) that spawns its body.
            foreach (string key in new[] { RoR2_DLC2_Halcyonite.cscHalcyonite_asset, RoR2_Base_Golem.cscGolem_asset })
                Add(key, () =>
                {
                    CharacterSpawnCard card = ScriptableObject.CreateInstance<CharacterSpawnCard>();
                    card.name = FileName(key);
                    string name = card.name.Substring(3);
                    card.prefab = Master(name + "Master");
                    card.prefab.AddComponent<Inventory>();
                    card.prefab.GetComponent<CharacterMaster>().bodyPrefab = Body(name + "Body", name.ToUpperInvariant() + "_BODY_NAME", 500f, 150f, 7f);
                    return card;
                });

            // LegacyResourcesAPI: the gold chunk (a TeamFilter, and a MoneyPickup on a child) and the shrine
            // encounter (a CombatDirector).
            Add("Prefabs/NetworkedObjects/BonusMoneyPack", () =>
            {
                GameObject pack = GameObject.CreateTemplate("BonusMoneyPack");
                pack.AddComponent<NetworkIdentity>();
                pack.AddComponent<TeamFilter>();
                Child(pack, "PackTrigger", typeof(MoneyPickup));
                return pack;
            });
            Add("Prefabs/NetworkedObjects/Encounters/MonstersOnShrineUseEncounter", () =>
            {
                GameObject encounter = GameObject.CreateTemplate("MonstersOnShrineUseEncounter");
                encounter.AddComponent<NetworkIdentity>();
                encounter.AddComponent<CombatDirector>();
                return encounter;
            });
        }

        /// <summary>The file name of a key without its folders and extension.</summary>
        static string FileName(string key)
        {
            string name = key.Substring(key.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject child = GameObject.CreateTemplate(name);
            foreach (Type t in components) child.AddComponent(t);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        static ChildLocator Locator(GameObject owner, params (string name, Transform transform)[] children)
        {
            ChildLocator locator = owner.AddComponent<ChildLocator>();
            locator.transformPairs = Array.ConvertAll(children, c => new ChildLocator.NameTransformPair { name = c.name, transform = c.transform });
            return locator;
        }

        /// <summary>An effect: EffectComponent and VFXAttributes on the root, particles on a child.</summary>
        static GameObject Effect(string name)
        {
            GameObject effect = GameObject.CreateTemplate(name);
            effect.AddComponent<EffectComponent>();
            effect.AddComponent<VFXAttributes>();
            Child(effect, "Particles", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            return effect;
        }

        /// <summary>A projectile flying straight at speed.</summary>
        static GameObject Projectile(string name, float speed)
        {
            GameObject projectile = GameObject.CreateTemplate(name);
            projectile.AddComponent<NetworkIdentity>();
            projectile.AddComponent<TeamFilter>();
            projectile.AddComponent<Rigidbody>();
            projectile.AddComponent<ProjectileController>();
            projectile.AddComponent<ProjectileDamage>();
            projectile.AddComponent<ProjectileSimple>().desiredForwardSpeed = speed;
            projectile.AddComponent<SphereCollider>().radius = 1f;
            return projectile;
        }

        /// <summary>
        /// A boss body: CharacterBody with base stats, health, team, four skills, "Body" and "Weapon" state
        /// machines, motor, direction, input bank, and a model (ModelLocator) with a ChildLocator of its muzzles
        /// and a hurt box.
        /// </summary>
        static GameObject Body(string name, string nameToken, float baseMaxHealth, float levelMaxHealth, float baseMoveSpeed)
        {
            GameObject bodyObject = GameObject.CreateTemplate(name);
            bodyObject.AddComponent<NetworkIdentity>();
            bodyObject.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            CharacterBody body = bodyObject.AddComponent<CharacterBody>();
            body.baseNameToken = nameToken;
            body.baseMaxHealth = baseMaxHealth;
            body.levelMaxHealth = levelMaxHealth;
            body.baseArmor = 20f;
            body.levelArmor = 0f;
            body.baseMoveSpeed = baseMoveSpeed;
            body.baseDamage = 20f;
            body.levelDamage = 4f;
            body.baseRegen = 0f;
            body.levelRegen = 0f;
            HealthComponent healthComponent = bodyObject.AddComponent<HealthComponent>();
            bodyObject.AddComponent<KinematicCharacterController.KinematicCharacterMotor>();
            bodyObject.AddComponent<CharacterMotor>();
            bodyObject.AddComponent<CharacterDirection>();
            bodyObject.AddComponent<InputBankTest>();

            SkillLocator skillLocator = bodyObject.AddComponent<SkillLocator>();
            skillLocator.primary = bodyObject.AddComponent<GenericSkill>();
            skillLocator.secondary = bodyObject.AddComponent<GenericSkill>();
            skillLocator.utility = bodyObject.AddComponent<GenericSkill>();
            skillLocator.special = bodyObject.AddComponent<GenericSkill>();
            bodyObject.AddComponent<EntityStateMachine>().customName = "Body";
            bodyObject.AddComponent<EntityStateMachine>().customName = "Weapon";

            GameObject modelBase = Child(bodyObject, "ModelBase");
            GameObject model = Child(modelBase, "mdl" + name, typeof(CharacterModel), typeof(HurtBoxGroup), typeof(Animator));
            ModelLocator modelLocator = bodyObject.AddComponent<ModelLocator>();
            modelLocator.modelTransform = model.transform;
            modelLocator.modelBaseTransform = modelBase.transform;
            GameObject hurtBoxObject = Child(model, "HurtBox", typeof(HurtBox));
            hurtBoxObject.GetComponent<HurtBox>().healthComponent = healthComponent;
            GameObject weaponTip = Child(model, "WeaponTipMuzzle");
            weaponTip.transform.localPosition = new Vector3(0f, 2f, 3f);
            GameObject clubPoint = Child(model, "ClubExplosionPoint");
            clubPoint.transform.localPosition = new Vector3(0f, 0f, 5f);
            GameObject muzzleRight = Child(model, "MuzzleRight");
            muzzleRight.transform.localPosition = new Vector3(1f, 2f, 1f);
            GameObject muzzleOrb = Child(model, "MuzzleOrb1");
            muzzleOrb.transform.localPosition = new Vector3(0f, 3f, 0f);
            GameObject headMuzzle = Child(model, "HeadMuzzleLaser");
            headMuzzle.transform.localPosition = new Vector3(0f, 4f, 0.5f);
            Locator(model, ("WeaponTipMuzzle", weaponTip.transform), ("ClubExplosionPoint", clubPoint.transform),
                ("MuzzleRight", muzzleRight.transform), ("MuzzleOrb1", muzzleOrb.transform), ("HeadMuzzleLaser", headMuzzle.transform));
            return bodyObject;
        }

        /// <summary>A master: Inventory, CharacterMaster, BaseAI and one AISkillDriver per name, in that order.</summary>
        static GameObject Master(string name, params string[] driverNames)
        {
            GameObject master = GameObject.CreateTemplate(name);
            master.AddComponent<NetworkIdentity>();
            master.AddComponent<Inventory>();
            master.AddComponent<CharacterMaster>();
            master.AddComponent<BaseAI>();
            foreach (string driverName in driverNames)
            {
                AISkillDriver driver = master.AddComponent<AISkillDriver>();
                driver.customName = driverName;
                driver.maxDistance = 60f;
                driver.maxUserHealthFraction = 1f;
            }
            return master;
        }
    }
}
