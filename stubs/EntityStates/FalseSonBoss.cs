// Stand-in for the game's boss states in EntityStates.FalseSonBoss (spawn states, swat, fissure slam,
// corrupted-paths dash, tainted offering, lunar rain, lunar-gaze leap, prime devastator, death states):
// each does the plain work its name says, on the timing src/ reads, and its hooked methods run their
// On./IL. chains.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2;
using RoR2.Navigation;
using RoR2.Projectile;
using UnityEngine;

namespace EntityStates.FalseSonBoss
{
    /// <summary>The boss's spawn states: each goes to the main state after its duration.</summary>
    public abstract class BossSpawnState : BaseState
    {
        public static float duration = 2f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    /// <summary>The first spawn of the boss.</summary>
    public class HeartSpawnState : BossSpawnState
    {
        /// <summary>
        /// Each hooked method below is split the same way: the public method runs the hook chain
        /// from StandIn.Hooks, and the orig_ method holds the unhooked body. In the game the class
        /// has only the method itself, and MonoMod's generated On. hook detours it.
        /// </summary>
        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.HeartSpawnState.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter() { base.OnEnter(); PlayAnimation("Body", "Spawn"); }
    }

    /// <summary>The boss's spawn for phase 2.</summary>
    public class Lightning1SpawnState : BossSpawnState
    {
        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.Lightning1SpawnState.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter() { base.OnEnter(); PlayAnimation("Body", "Spawn"); }
    }

    /// <summary>The boss's spawn for phase 3.</summary>
    public class Lightning2SpawnState : BossSpawnState
    {
        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.Lightning2SpawnState.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter() { base.OnEnter(); PlayAnimation("Body", "Spawn"); }
    }

    /// <summary>Winds up the swat; after its duration the machine goes to GetNextStateAuthority().</summary>
    public class SwatAwayPlayersWindup : BaseState
    {
        public static float baseDuration = 1f;
        public float duration;
        public bool stateAborted;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.SwatAwayPlayersWindup.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            PlayAnimation("FullBody, Override", "SwatAwayPlayersWindup");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!stateAborted && fixedAge >= duration && isAuthority) outer.SetNextState(GetNextStateAuthority());
        }

        public virtual EntityState GetNextStateAuthority() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.SwatAwayPlayersWindup.orig_GetNextStateAuthority>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntityState orig_GetNextStateAuthority() => new SwatAwayPlayersSlam();

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>The swat itself: a blast around the boss that knocks players away, then main.</summary>
    public class SwatAwayPlayersSlam : BaseState
    {
        public float baseDuration = 1f;
        public float duration;
        public static float blastRadius = 12f;
        public static float blastDamageCoefficient = 2f;
        public static float blastForce = 3000f;
        public bool hasSwatted;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.SwatAwayPlayersSlam.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            PlayAnimation("FullBody, Override", "SwatAwayPlayersSlam");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!hasSwatted && fixedAge >= duration * 0.5f && isAuthority)
            {
                hasSwatted = true;
                new BlastAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = TeamComponent.GetObjectTeam(gameObject),
                    baseDamage = damageStat * blastDamageCoefficient,
                    baseForce = blastForce,
                    position = transform.position,
                    radius = blastRadius,
                }.Fire();
            }
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }

        public override void OnExit() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.SwatAwayPlayersSlam.orig_OnExit>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnExit() { base.OnExit(); }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>Raises the club; after its duration the slam follows.</summary>
    public class FissureSlamWindup : BaseState
    {
        public static float baseDuration = 0.5f;
        public float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            PlayAnimation("FullBody, Override", "FissureSlamWindup");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextState(new FissureSlam());
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>
    /// The club slam: halfway through, the animation event "DoSlamAttack" detonates a blast at the model
    /// child "ClubExplosionPoint" and, with sight of a player, fires fissure pillars at the target.
    /// </summary>
    public class FissureSlam : BaseState
    {
        public float baseDuration = 1.5f;
        public float duration;
        public int totalFissures;
        public bool hasDetonated;
        public static float blastRadius = 10f;
        public static float blastDamageCoefficient = 3f;
        public static float blastForce = 2000f;
        public static int fissureCount = 3;
        public static GameObject pillarProjectilePrefab = (GameObject)StandIn.Catalogue.Load("RoR2/DLC2/FalseSonBoss/FissureSlamPillarProjectile.prefab");
        public static GameObject blastEffectPrefab;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.FissureSlam.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            PlayAnimation("FullBody, Override", "FissureSlam");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!hasDetonated && fixedAge >= duration * 0.5f) TriggerAnimationEvent("DoSlamAttack");
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }

        /// <summary>What the model's animation events would call.</summary>
        public void TriggerAnimationEvent(string eventName) => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.FissureSlam.orig_TriggerAnimationEvent>()(this, eventName);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_TriggerAnimationEvent(string eventName)
        {
            if (eventName != "DoSlamAttack" || hasDetonated) return;
            hasDetonated = true;
            if (isAuthority) DetonateAuthority();
        }

        public BlastAttack.Result DetonateAuthority() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.FissureSlam.orig_DetonateAuthority>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlastAttack.Result orig_DetonateAuthority()
        {
            Transform slamPoint = FindModelChild("ClubExplosionPoint");
            Vector3 position = slamPoint ? slamPoint.position : transform.position;
            if (HasLoSToPlayer() && pillarProjectilePrefab && ProjectileManager.instance != null)
            {
                for (int i = 0; i < fissureCount; i++)
                {
                    Quaternion rotation = Quaternion.AngleAxis(360f / fissureCount * i, Vector3.up) * transform.rotation;
                    ProjectileManager.instance.FireProjectile(pillarProjectilePrefab, position, rotation, gameObject, damageStat * blastDamageCoefficient, 0f, false, DamageColorIndex.Default, null, -1f, null);
                    totalFissures++;
                }
            }
            return new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = TeamComponent.GetObjectTeam(gameObject),
                baseDamage = damageStat * blastDamageCoefficient,
                baseForce = blastForce,
                position = position,
                radius = blastRadius,
            }.Fire();
        }

        /// <summary>True when a player body is in the world, unblocked by the ground between.</summary>
        public bool HasLoSToPlayer() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.FissureSlam.orig_HasLoSToPlayer>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool orig_HasLoSToPlayer()
        {
            Vector3 from = transform.position + Vector3.up;
            foreach (CharacterBody body in CharacterBody.instancesList)
            {
                if (!body || !body.isPlayerControlled) continue;
                Vector3 to = body.corePosition;
                if (!Physics.Raycast(new Ray(from, to - from), out RaycastHit _, (to - from).magnitude, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) return true;
            }
            return false;
        }

        public override void OnExit() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.FissureSlam.orig_OnExit>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnExit() { base.OnExit(); }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>
    /// A charge at the target: after dashPrepDuration the body dashes along dashVector for dashDuration,
    /// its melee overlap hitting what it passes, then it goes to GetNextStateAuthority().
    /// </summary>
    public class CorruptedPathsDash : BaseState
    {
        public static float dashPrepDuration = 0.5f;
        public static float dashDuration = 0.5f;
        public static float smallHopVelocity = 5f;
        public static float speedCoefficient = 5f;
        public static float damageCoefficient = 2f;
        public static float hitPauseDuration = 0.1f;
        public static string beginSoundString = "";
        public static string endSoundString = "";
        public static GameObject hitEffectPrefab;
        public static GameObject explosionEffect;
        public static GameObject dashEffectPrefab;

        public Transform modelTransform;
        public CharacterBody survivorBody;
        public CameraTargetParams.AimRequest aimRequest;
        public Animator animator;
        public CharacterModel characterModel;
        public ChildLocator childLocator;
        public HurtBoxGroup hurtboxGroup;
        public Vector3 dashVector;
        public OverlapAttack overlapAttack;
        public BlastAttack explosionAttack;
        public float stopwatch;
        public bool isDashing;
        public int originalLayer;
        public bool hasHit;
        public bool inHitPause;
        public float hitPauseTimer;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.CorruptedPathsDash.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            modelTransform = GetModelTransform();
            if (modelTransform)
            {
                animator = modelTransform.GetComponent<Animator>();
                characterModel = modelTransform.GetComponent<CharacterModel>();
                childLocator = modelTransform.GetComponent<ChildLocator>();
                hurtboxGroup = modelTransform.GetComponent<HurtBoxGroup>();
            }
            originalLayer = gameObject.layer;
            dashVector = inputBank ? inputBank.aimDirection : transform.forward;
            dashVector.y = 0f;
            dashVector = dashVector.normalized;
            // The stub's InitMeleeOverlap ignores the model transform and the "StepBrothers" group
            // name, so this overlap has no hit boxes. The game's BaseState looks up the hit box
            // group of that name on the model and gives it to the OverlapAttack.
            overlapAttack = InitMeleeOverlap(damageCoefficient, hitEffectPrefab, modelTransform, "StepBrothers");
            if (characterMotor) characterMotor.velocity = new Vector3(characterMotor.velocity.x, smallHopVelocity, characterMotor.velocity.z);
            PlayAnimation("FullBody, Override", "CorruptedPathsDashPrep");
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.CorruptedPathsDash.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            stopwatch += GetDeltaTime();
            if (stopwatch > dashPrepDuration && !isDashing)
            {
                isDashing = true;
                CreateDashEffect();
            }
            if (isDashing && stopwatch < dashPrepDuration + dashDuration)
            {
                if (characterDirection) characterDirection.moveVector = dashVector;
                if (characterMotor) characterMotor.rootMotion += dashVector * moveSpeedStat * speedCoefficient * GetDeltaTime();
                if (isAuthority && overlapAttack != null && overlapAttack.Fire()) hasHit = true;
            }
            if (stopwatch >= dashPrepDuration + dashDuration && isAuthority) outer.SetNextState(GetNextStateAuthority());
        }

        public override void OnExit() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.CorruptedPathsDash.orig_OnExit>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnExit()
        {
            if (animator) animator.speed = 1f;
            aimRequest?.Dispose();
            base.OnExit();
        }

        public void CreateDashEffect()
        {
            if (dashEffectPrefab) EffectManager.SpawnEffect(dashEffectPrefab, new EffectData { origin = transform.position, rotation = Util.QuaternionSafeLookRotation(dashVector) }, false);
        }

        public virtual EntityState GetNextStateAuthority() => new GenericCharacterMain();

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>Throws lunar stakes: after delayBeforeFiringProjectile fires projectilePrefab along the aim, then main.</summary>
    public class TaintedOffering : BaseState
    {
        public float baseDuration = 1.5f;
        public float delayBeforeFiringProjectile = 0.5f;
        public float projectileYawBonus;
        public float projectilePitchBonus;
        public float minSpread;
        public float maxSpread;
        public float damageCoefficient = 1f;
        public float force = 100f;
        /// <summary>The boss's lunar spike, as the state's configuration gives it.</summary>
        public GameObject projectilePrefab = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.LunarSpikeBoss_prefab).WaitForCompletion();
        public static GameObject muzzleFlashEffectPrefab;
        public float stopwatch;
        public bool firedProjectile;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.TaintedOffering.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Gesture, Override", "TaintedOffering");
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.TaintedOffering.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            stopwatch += GetDeltaTime();
            if (stopwatch >= delayBeforeFiringProjectile && !firedProjectile)
            {
                firedProjectile = true;
                DoFireEffects();
                if (isAuthority && projectilePrefab && ProjectileManager.instance != null)
                {
                    Ray aimRay = GetAimRay();
                    Vector3 direction = Util.ApplySpread(aimRay.direction, minSpread, maxSpread, 1f, 1f, projectileYawBonus, projectilePitchBonus);
                    ProjectileManager.instance.FireProjectile(projectilePrefab, aimRay.origin, Util.QuaternionSafeLookRotation(direction), gameObject, damageStat * damageCoefficient, force, false, DamageColorIndex.Default, null, -1f, null);
                }
            }
            if (stopwatch >= baseDuration && isAuthority) outer.SetNextStateToMain();
        }

        public void DoFireEffects()
        {
            if (muzzleFlashEffectPrefab) EffectManager.SimpleMuzzleFlash(muzzleFlashEffectPrefab, gameObject, "MuzzleRight", false);
        }
    }

    /// <summary>
    /// Calls down lunar crystals: picks totalLunarDrops positions (from the stage's ground nodes, else
    /// around the body), warns at each one after another and, after warningDuration, drops a crystal at
    /// each, then detonates and goes to main at duration.
    /// </summary>
    public class LunarRain : BaseState
    {
        public float duration = 6f;
        public float warningDuration = 3f;
        public float delayBetweenDrops = 0.2f;
        public int totalLunarDrops = 6;
        public int totalLunarDropsToFire;
        public float lunarFireNearbyBlast;
        public NodeGraph nodeGraph;
        public List<Vector3> fissureLocs = new List<Vector3>();
        public int totalFired;
        public int totalWarned;
        public float warningTimer;
        public float firingTimer;
        public bool hasDetonated;
        public static float minimumDistanceBetweenDrops = 15f;
        public static float blastRadius = 10f;
        public static float blastDamageCoefficient = 2f;
        /// <summary>The crash effect (the game's state configuration gives it).</summary>
        public static GameObject rainCrashEffectPrefab = GameObject.CreateTemplate("LunarRainCrashEffect").AddComponent<EffectComponent>().gameObject;
        public static GameObject warningEffectPrefab;
        /// <summary>The crystal each drop leaves.</summary>
        public static GameObject lunarShardPrefab = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_FalseSonBoss.LunarRain_prefab).WaitForCompletion();

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.LunarRain.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            totalLunarDropsToFire = totalLunarDrops;
            lunarFireNearbyBlast = duration * 0.7f;
            if (SceneInfo.instance) nodeGraph = SceneInfo.instance.GetNodeGraph(MapNodeGroup.GraphType.Ground);
            fissureLocs = new List<Vector3>();
            if (!TryGeneratePositionsFromStage()) GeneratePositionsFromCharacterSpawnPoint();
            PlayAnimation("FullBody, Override", "LunarRain");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            warningTimer += GetDeltaTime();
            if (totalWarned < fissureLocs.Count && warningTimer >= delayBetweenDrops)
            {
                warningTimer = 0f;
                if (warningEffectPrefab) EffectManager.SpawnEffect(warningEffectPrefab, new EffectData { origin = fissureLocs[totalWarned] }, false);
                totalWarned++;
            }
            if (fixedAge >= warningDuration)
            {
                firingTimer += GetDeltaTime();
                if (totalFired < Mathf.Min(totalLunarDropsToFire, fissureLocs.Count) && firingTimer >= delayBetweenDrops)
                {
                    firingTimer = 0f;
                    Vector3 position = fissureLocs[totalFired];
                    if (rainCrashEffectPrefab) EffectManager.SpawnEffect(rainCrashEffectPrefab, new EffectData { origin = position }, false);
                    if (lunarShardPrefab) Object.Instantiate(lunarShardPrefab, position, Quaternion.identity);
                    totalFired++;
                }
            }
            if (!hasDetonated && fixedAge >= lunarFireNearbyBlast && isAuthority)
            {
                hasDetonated = true;
                DetonateAuthority();
            }
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }

        /// <summary>Fills fissureLocs from the ground nodes near the body, minimumDistanceBetweenDrops apart.</summary>
        public bool TryGeneratePositionsFromStage() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.LunarRain.orig_TryGeneratePositionsFromStage>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool orig_TryGeneratePositionsFromStage()
        {
            if (nodeGraph == null) return false;
            foreach (NodeGraph.NodeIndex node in nodeGraph.FindNodesInRange(transform.position, 0f, 100f, HullMask.Human))
            {
                if (fissureLocs.Count >= totalLunarDrops) break;
                if (!nodeGraph.GetNodePosition(node, out Vector3 position)) continue;
                if (fissureLocs.All(p => (p - position).magnitude >= minimumDistanceBetweenDrops)) fissureLocs.Add(position);
            }
            return fissureLocs.Count >= totalLunarDrops;
        }

        /// <summary>Fills fissureLocs on a ring around the body.</summary>
        public void GeneratePositionsFromCharacterSpawnPoint()
        {
            for (int i = fissureLocs.Count; i < totalLunarDrops; i++)
            {
                Vector3 offset = Quaternion.AngleAxis(360f / totalLunarDrops * i, Vector3.up) * Vector3.forward * (minimumDistanceBetweenDrops * 2f);
                fissureLocs.Add(transform.position + offset);
            }
        }

        public BlastAttack.Result DetonateAuthority() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.LunarRain.orig_DetonateAuthority>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlastAttack.Result orig_DetonateAuthority()
        {
            return new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = TeamComponent.GetObjectTeam(gameObject),
                baseDamage = damageStat * blastDamageCoefficient,
                position = transform.position,
                radius = blastRadius,
            }.Fire();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>Leaps out of the arena while the colossus's gaze fires; lands after duration.</summary>
    public class LunarGazeLeap : BaseState
    {
        public static float duration = 5f;
        public static float jumpOutAnimDuration = 1f;
        public static float upwardVelocity = 40f;
        public bool isPlus;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.LunarGazeLeap.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Body", "LunarGazeLeap");
            if (characterMotor) characterMotor.velocity = Vector3.up * upwardVelocity;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextState(new LunarGazeExitLeap());
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    /// <summary>Lands from the leap, striking lightning where it lands.</summary>
    public class LunarGazeExitLeap : BaseState
    {
        public static float duration = 1f;
        /// <summary>The meridian's lightning strike (the game's state configuration gives it).</summary>
        public static GameObject lightningPrefab = (GameObject)StandIn.Catalogue.Load(RoR2BepInExPack.GameAssetPathsBetter.RoR2_DLC2_meridian_DisableSkillsLightning.LightningStrikeInstance_prefab);

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.LunarGazeExitLeap.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Body", "LunarGazeExitLeap");
            if (isAuthority && lightningPrefab)
            {
                LightningStrikeInstance strike = Object.Instantiate(lightningPrefab, transform.position, Quaternion.identity).GetComponent<LightningStrikeInstance>();
                if (strike) strike.Initialize(transform.position, null, 0.5f, true);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }
    }

    /// <summary>
    /// Charges the club, slams at slamEffectDelay (DetonateAuthority, then ChainEffectToPlayers, which
    /// sends an orb chain to each player), fires the devastator and goes to main at duration.
    /// </summary>
    public class PrimeDevastator : BaseState
    {
        public static float baseDuration = 4f;
        public static float slamEffectDelay = 1.5f;
        public static float blastRadius = 8f;
        public static float blastDamageCoefficient = 3f;
        public static float spreadBloomValue = 1f;
        public static float orbSpawnInterval = 0.5f;
        public static string chargeSoundString = "";
        public static GameObject lightningEffectPrefab;
        public static GameObject chargeEffectPrefab;
        public static GameObject slamEffectPrefab;
        public static GameObject projectilePrefab;

        public float duration;
        public Transform modelTransform;
        public Transform clubSlamMuzzleTransform;
        public int originalLayer;
        public bool chargeEffectSpawned;
        public bool slamEffectSpawned;
        public bool orbsSpawned;
        public float orbSpawnTimer;
        public int orbNumber;
        public Ray projectileRay;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.PrimeDevastator.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            modelTransform = GetModelTransform();
            clubSlamMuzzleTransform = FindModelChild("WeaponTipMuzzle");
            originalLayer = gameObject.layer;
            projectileRay = GetAimRay();
            Util.PlaySound(chargeSoundString, gameObject);
            PlayAnimation("FullBody, Override", "PrimeDevastator");
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.PrimeDevastator.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            if (!chargeEffectSpawned)
            {
                chargeEffectSpawned = true;
                if (chargeEffectPrefab) EffectManager.SpawnEffect(chargeEffectPrefab, new EffectData { origin = transform.position }, false);
            }
            if (!slamEffectSpawned && fixedAge > slamEffectDelay)
            {
                slamEffectSpawned = true;
                if (isAuthority)
                {
                    DetonateAuthority();
                    ChainEffectToPlayers();
                    FireDevastator("WeaponTipMuzzle");
                }
            }
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }

        public BlastAttack.Result DetonateAuthority()
        {
            Vector3 position = clubSlamMuzzleTransform ? clubSlamMuzzleTransform.position : transform.position;
            if (slamEffectPrefab) EffectManager.SpawnEffect(slamEffectPrefab, new EffectData { origin = position, scale = blastRadius }, true);
            return new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = TeamComponent.GetObjectTeam(gameObject),
                baseDamage = damageStat * blastDamageCoefficient,
                position = position,
                radius = blastRadius,
            }.Fire();
        }

        /// <summary>Sends an orb chain from the club to each living player.</summary>
        public void ChainEffectToPlayers()
        {
            Vector3 origin = clubSlamMuzzleTransform ? clubSlamMuzzleTransform.position : transform.position;
            foreach (CharacterBody body in CharacterBody.instancesList.ToList())
                if (body && body.isPlayerControlled && body.mainHurtBox) CreateOrbChain(origin, body.mainHurtBox);
        }

        public void CreateOrbChain(Vector3 sourceOrigin, HurtBox targetHurtbox) => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.PrimeDevastator.orig_CreateOrbChain>()(this, sourceOrigin, targetHurtbox);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_CreateOrbChain(Vector3 sourceOrigin, HurtBox targetHurtbox)
        {
            if (lightningEffectPrefab && targetHurtbox)
                EffectManager.SpawnEffect(lightningEffectPrefab, new EffectData { origin = sourceOrigin, start = targetHurtbox.transform.position }, true);
        }

        public void FireDevastator(string targetMuzzle) => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.PrimeDevastator.orig_FireDevastator>()(this, targetMuzzle);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FireDevastator(string targetMuzzle)
        {
            characterBody?.AddSpreadBloom(spreadBloomValue);
            if (isAuthority && projectilePrefab && ProjectileManager.instance != null)
                ProjectileManager.instance.FireProjectile(projectilePrefab, projectileRay.origin, Util.QuaternionSafeLookRotation(projectileRay.direction), gameObject, damageStat * blastDamageCoefficient, 0f, false, DamageColorIndex.Default, null, -1f, null);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }

    /// <summary>The death of a broken crystal: its effect, then the object is gone.</summary>
    public class BrokenCrystalDeathState : EntityState
    {
        public static GameObject deathEffectPrefab;

        public override void OnEnter()
        {
            base.OnEnter();
            if (deathEffectPrefab) EffectManager.SpawnEffect(deathEffectPrefab, new EffectData { origin = transform.position }, false);
            Destroy(gameObject);
        }
    }

    /// <summary>The boss's defeat: it leaps away, and the colossus's reward is offered.</summary>
    public class SkyJumpDeathState : BaseState
    {
        public static float duration = 3f;
        public int rewardOptionCount = 3;
        /// <summary>The rolls of the reward options offered, one per option.</summary>
        public List<ulong> rewardOptions = new List<ulong>();
        public bool hasGivenItem;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Body", "SkyJumpDeath");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!hasGivenItem && fixedAge >= duration)
            {
                hasGivenItem = true;
                GiveColossusItem();
                Destroy(gameObject);
            }
        }

        public void GiveColossusItem() => StandIn.Hooks.Chain<On.EntityStates.FalseSonBoss.SkyJumpDeathState.orig_GiveColossusItem>()(this);
        /// <summary>Rolls rewardOptionCount options from a generator seeded off the run's treasure generator.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_GiveColossusItem()
        {
            if (Run.instance == null) return;
            Xoroshiro128Plus rng = new Xoroshiro128Plus(Run.instance.treasureRng.nextUlong);
            rewardOptions.Clear();
            for (int i = 0; i < rewardOptionCount; i++) rewardOptions.Add(rng.nextUlong);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}

namespace On.EntityStates.FalseSonBoss
{
    public static class HeartSpawnState
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.HeartSpawnState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.HeartSpawnState self);
        /// <summary>
        /// Adding or removing a handler here goes to StandIn.Hooks under the orig delegate type
        /// instead of building a MonoMod detour on the state's method, as the generated On. events
        /// in the game do. Every event in these classes works the same way.
        /// </summary>
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class Lightning1SpawnState
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.Lightning1SpawnState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.Lightning1SpawnState self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class Lightning2SpawnState
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.Lightning2SpawnState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.Lightning2SpawnState self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class SwatAwayPlayersWindup
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.SwatAwayPlayersWindup self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.SwatAwayPlayersWindup self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate global::EntityStates.EntityState orig_GetNextStateAuthority(global::EntityStates.FalseSonBoss.SwatAwayPlayersWindup self);
        public delegate global::EntityStates.EntityState hook_GetNextStateAuthority(orig_GetNextStateAuthority orig, global::EntityStates.FalseSonBoss.SwatAwayPlayersWindup self);
        public static event hook_GetNextStateAuthority GetNextStateAuthority { add => StandIn.Hooks.Add<orig_GetNextStateAuthority>(value); remove => StandIn.Hooks.Remove<orig_GetNextStateAuthority>(value); }
    }

    public static class SwatAwayPlayersSlam
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.SwatAwayPlayersSlam self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.SwatAwayPlayersSlam self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_OnExit(global::EntityStates.FalseSonBoss.SwatAwayPlayersSlam self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.FalseSonBoss.SwatAwayPlayersSlam self);
        public static event hook_OnExit OnExit { add => StandIn.Hooks.Add<orig_OnExit>(value); remove => StandIn.Hooks.Remove<orig_OnExit>(value); }
    }

    public static class FissureSlam
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.FissureSlam self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.FissureSlam self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_TriggerAnimationEvent(global::EntityStates.FalseSonBoss.FissureSlam self, string eventName);
        public delegate void hook_TriggerAnimationEvent(orig_TriggerAnimationEvent orig, global::EntityStates.FalseSonBoss.FissureSlam self, string eventName);
        public static event hook_TriggerAnimationEvent TriggerAnimationEvent { add => StandIn.Hooks.Add<orig_TriggerAnimationEvent>(value); remove => StandIn.Hooks.Remove<orig_TriggerAnimationEvent>(value); }
        public delegate global::RoR2.BlastAttack.Result orig_DetonateAuthority(global::EntityStates.FalseSonBoss.FissureSlam self);
        public delegate global::RoR2.BlastAttack.Result hook_DetonateAuthority(orig_DetonateAuthority orig, global::EntityStates.FalseSonBoss.FissureSlam self);
        public static event hook_DetonateAuthority DetonateAuthority { add => StandIn.Hooks.Add<orig_DetonateAuthority>(value); remove => StandIn.Hooks.Remove<orig_DetonateAuthority>(value); }
        public delegate bool orig_HasLoSToPlayer(global::EntityStates.FalseSonBoss.FissureSlam self);
        public delegate bool hook_HasLoSToPlayer(orig_HasLoSToPlayer orig, global::EntityStates.FalseSonBoss.FissureSlam self);
        public static event hook_HasLoSToPlayer HasLoSToPlayer { add => StandIn.Hooks.Add<orig_HasLoSToPlayer>(value); remove => StandIn.Hooks.Remove<orig_HasLoSToPlayer>(value); }
        public delegate void orig_OnExit(global::EntityStates.FalseSonBoss.FissureSlam self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.FalseSonBoss.FissureSlam self);
        public static event hook_OnExit OnExit { add => StandIn.Hooks.Add<orig_OnExit>(value); remove => StandIn.Hooks.Remove<orig_OnExit>(value); }
    }

    public static class CorruptedPathsDash
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.CorruptedPathsDash self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.CorruptedPathsDash self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.FalseSonBoss.CorruptedPathsDash self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.FalseSonBoss.CorruptedPathsDash self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
        public delegate void orig_OnExit(global::EntityStates.FalseSonBoss.CorruptedPathsDash self);
        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.FalseSonBoss.CorruptedPathsDash self);
        public static event hook_OnExit OnExit { add => StandIn.Hooks.Add<orig_OnExit>(value); remove => StandIn.Hooks.Remove<orig_OnExit>(value); }
    }

    public static class TaintedOffering
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.TaintedOffering self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.TaintedOffering self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.FalseSonBoss.TaintedOffering self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.FalseSonBoss.TaintedOffering self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
    }

    public static class LunarRain
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.LunarRain self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.LunarRain self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate bool orig_TryGeneratePositionsFromStage(global::EntityStates.FalseSonBoss.LunarRain self);
        public delegate bool hook_TryGeneratePositionsFromStage(orig_TryGeneratePositionsFromStage orig, global::EntityStates.FalseSonBoss.LunarRain self);
        public static event hook_TryGeneratePositionsFromStage TryGeneratePositionsFromStage { add => StandIn.Hooks.Add<orig_TryGeneratePositionsFromStage>(value); remove => StandIn.Hooks.Remove<orig_TryGeneratePositionsFromStage>(value); }
        public delegate global::RoR2.BlastAttack.Result orig_DetonateAuthority(global::EntityStates.FalseSonBoss.LunarRain self);
        public delegate global::RoR2.BlastAttack.Result hook_DetonateAuthority(orig_DetonateAuthority orig, global::EntityStates.FalseSonBoss.LunarRain self);
        public static event hook_DetonateAuthority DetonateAuthority { add => StandIn.Hooks.Add<orig_DetonateAuthority>(value); remove => StandIn.Hooks.Remove<orig_DetonateAuthority>(value); }
    }

    public static class LunarGazeLeap
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.LunarGazeLeap self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.LunarGazeLeap self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class LunarGazeExitLeap
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.LunarGazeExitLeap self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.LunarGazeExitLeap self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class PrimeDevastator
    {
        public delegate void orig_OnEnter(global::EntityStates.FalseSonBoss.PrimeDevastator self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.FalseSonBoss.PrimeDevastator self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.FalseSonBoss.PrimeDevastator self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.FalseSonBoss.PrimeDevastator self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
        public delegate void orig_CreateOrbChain(global::EntityStates.FalseSonBoss.PrimeDevastator self, global::UnityEngine.Vector3 sourceOrigin, global::RoR2.HurtBox targetHurtbox);
        public delegate void hook_CreateOrbChain(orig_CreateOrbChain orig, global::EntityStates.FalseSonBoss.PrimeDevastator self, global::UnityEngine.Vector3 sourceOrigin, global::RoR2.HurtBox targetHurtbox);
        public static event hook_CreateOrbChain CreateOrbChain { add => StandIn.Hooks.Add<orig_CreateOrbChain>(value); remove => StandIn.Hooks.Remove<orig_CreateOrbChain>(value); }
        public delegate void orig_FireDevastator(global::EntityStates.FalseSonBoss.PrimeDevastator self, string targetMuzzle);
        public delegate void hook_FireDevastator(orig_FireDevastator orig, global::EntityStates.FalseSonBoss.PrimeDevastator self, string targetMuzzle);
        public static event hook_FireDevastator FireDevastator { add => StandIn.Hooks.Add<orig_FireDevastator>(value); remove => StandIn.Hooks.Remove<orig_FireDevastator>(value); }
    }

    public static class SkyJumpDeathState
    {
        public delegate void orig_GiveColossusItem(global::EntityStates.FalseSonBoss.SkyJumpDeathState self);
        public delegate void hook_GiveColossusItem(orig_GiveColossusItem orig, global::EntityStates.FalseSonBoss.SkyJumpDeathState self);
        public static event hook_GiveColossusItem GiveColossusItem { add => StandIn.Hooks.Add<orig_GiveColossusItem>(value); remove => StandIn.Hooks.Remove<orig_GiveColossusItem>(value); }
    }
}

namespace IL.EntityStates.FalseSonBoss
{
    public static class SkyJumpDeathState
    {
        /// <summary>
        /// MonoMod's generated IL. event rewrites the method's instructions with the manipulator.
        /// This one only hands the manipulator to StandIn.ILHooks, under the On.
        /// orig_GiveColossusItem delegate type.
        /// </summary>
        public static event MonoMod.Cil.ILContext.Manipulator GiveColossusItem { add => StandIn.ILHooks.Add<global::On.EntityStates.FalseSonBoss.SkyJumpDeathState.orig_GiveColossusItem>(value); remove => StandIn.ILHooks.Remove<global::On.EntityStates.FalseSonBoss.SkyJumpDeathState.orig_GiveColossusItem>(value); }
    }
}
