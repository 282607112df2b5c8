// Stand-in for the game's stage events: the Prime Meridian event (MeridianEventTriggerInteraction and its
// lightning trigger), the lightning storm (LightningStormController, LightningStrikePattern,
// LightningStrikeInstance), the gold titan channel (GoldTitanManager), the Gilded Coast mission
// (GoldshoresMissionController), boss groups and combat squads, TitanRockController, the void fields
// arena, the shrine of rebirth's controller and the Prime Devastator projectile's controller.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    /// <summary>The Prime Meridian event: its arena, geode rings and phase handlers.</summary>
    public class MeridianEventTriggerInteraction : MonoBehaviour
    {
        public enum MeridianEventState { None, EventStarted, Phase1, Phase2, Phase3, Cleared }

        public static MeridianEventTriggerInteraction instance;
        public MeridianEventState meridianEventState;
        public Transform arenaCenter;
        public GameObject colossusHead;
        public GameObject colossusHeadEyeMeshRenderer;
        public GameObject arenaGeode1;
        public GameObject arenaGeode2;
        public GameObject arenaGeode3;
        public GameObject arenaGeode4;
        public GameObject phase2CombatDirector;
        public float additionalEntryVFXDelay;
        public LightningStrikePattern startingLightningStrikePattern;
        public bool middleRingFalling;
        public bool outerRingFalling;
        public bool eventClearedFXPlayed;

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == (object)this) instance = null; }

        public void Start() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_Start>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Start()
        {
            instance = this;
            if (!arenaCenter) arenaCenter = transform;
        }

        public void SpawnOuterGeodes(bool state, float spawnDelay) => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_SpawnOuterGeodes>()(this, state, spawnDelay);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_SpawnOuterGeodes(bool state, float spawnDelay)
        {
            if (spawnDelay > 0f) StartCoroutine(SetOuterGeodesLater(state, spawnDelay));
            else SetOuterGeodes(state);
        }
        IEnumerator SetOuterGeodesLater(bool state, float delay)
        {
            yield return new WaitForSeconds(delay);
            SetOuterGeodes(state);
        }
        void SetOuterGeodes(bool state)
        {
            foreach (GameObject geode in new[] { arenaGeode1, arenaGeode2, arenaGeode3, arenaGeode4 })
                if (geode) geode.SetActive(state);
        }

        public void HandleFSBFPhase1State() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_HandleFSBFPhase1State>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_HandleFSBFPhase1State()
        {
            meridianEventState = MeridianEventState.Phase1;
            SpawnOuterGeodes(true, 0f);
        }

        public void HandleFSBFPhase2State() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_HandleFSBFPhase2State>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_HandleFSBFPhase2State()
        {
            meridianEventState = MeridianEventState.Phase2;
            if (phase2CombatDirector) phase2CombatDirector.SetActive(true);
            OnMiddleRingStartFalling();
        }

        public void HandleFSBFPhase3State() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_HandleFSBFPhase3State>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_HandleFSBFPhase3State()
        {
            meridianEventState = MeridianEventState.Phase3;
            if (phase2CombatDirector) phase2CombatDirector.SetActive(false);
            OnOuterRingStartFalling();
        }

        public void HandleMeridianEventClearedState() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_HandleMeridianEventClearedState>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_HandleMeridianEventClearedState()
        {
            meridianEventState = MeridianEventState.Cleared;
            HandleEventClearedFX();
        }

        // The three ring/clear handlers hide the arena geodes with plain SetActive(false) calls on the
        // fields (src's IL hooks remove exactly those instruction runs), then mark that they ran.
        public void OnMiddleRingStartFalling() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_OnMiddleRingStartFalling>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnMiddleRingStartFalling()
        {
            arenaGeode4.SetActive(false);
            middleRingFalling = true;
        }

        public void OnOuterRingStartFalling() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_OnOuterRingStartFalling>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnOuterRingStartFalling()
        {
            arenaGeode3.SetActive(false);
            outerRingFalling = true;
        }

        public void HandleEventClearedFX() => StandIn.Hooks.Chain<On.RoR2.MeridianEventTriggerInteraction.orig_HandleEventClearedFX>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_HandleEventClearedFX()
        {
            arenaGeode1.SetActive(false);
            arenaGeode2.SetActive(false);
            eventClearedFXPlayed = true;
        }
    }

    /// <summary>Starts the Meridian's monster spawning with credit scaled by difficulty.</summary>
    public class MeridianEventLightningTrigger : MonoBehaviour
    {
        public int monsterCredit;
        public int levelstartMonsterCredit;

        public void Start() => StandIn.Hooks.Chain<On.RoR2.MeridianEventLightningTrigger.orig_Start>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Start()
        {
            if (NetworkServer.active) monsterCredit = (int)(levelstartMonsterCredit * (Run.instance ? Run.instance.difficultyCoefficient : 1f));
        }
    }

    public class LightningStrikePattern : ScriptableObject
    {
        public float timeBetweenIndividualStrikes = 1f;
        public float frequencyOfLightningStrikes = 5f;
        public float delayBeforeExpiringAPreviousStrikePoint = 5f;
        public float lightningWarningDuration = 1f;
        public int numberOfStrikes = 1;
    }

    /// <summary>The storm over a stage: whether it is on and which strike pattern it follows.</summary>
    public class LightningStormController : MonoBehaviour
    {
        public class LightningStrikePoint
        {
            public Vector3 position;
            public float strikeTime;
        }

        public static LightningStormController stormInstance;
        public static bool stormActive;
        public static LightningStrikePattern stormStrikePattern;
        /// <summary>Each change of the storm (active flag, pattern), in order.</summary>
        public static readonly List<(bool active, LightningStrikePattern pattern)> stormChanges = new List<(bool, LightningStrikePattern)>();

        void Awake() { stormInstance = this; }
        void OnDestroy() { if (stormInstance == (object)this) stormInstance = null; }

        public static void SetStormActive(bool value)
        {
            stormActive = value;
            stormChanges.Add((stormActive, stormStrikePattern));
        }
        public static void SetStormStrikePattern(LightningStrikePattern pattern)
        {
            stormStrikePattern = pattern;
            stormChanges.Add((stormActive, stormStrikePattern));
        }
    }

    /// <summary>One lightning strike: a warning, then after the delay its blast at the impact point.</summary>
    public class LightningStrikeInstance : MonoBehaviour
    {
        public Vector3 impactPosition;
        public float workingImpactDelay;
        public float blastRadius = 5f;
        public float defaultBlastDamage = 20f;
        public BlastAttack blastInfo;
        public bool strikeIsActive;
        public bool hasWarned;
        public bool hasStruck;

        public void Initialize(Vector3 impactPosition, BlastAttack blastInfo, float impactDelay, bool playWarning)
        {
            this.impactPosition = impactPosition;
            workingImpactDelay = impactDelay;
            if (blastInfo == null) blastInfo = new BlastAttack();
            SetupDefaultBlastInfo(ref blastInfo);
            this.blastInfo = blastInfo;
            strikeIsActive = true;
            if (playWarning) HandleWarning();
            StartCoroutine(StrikeAfterDelay());
        }

        IEnumerator StrikeAfterDelay()
        {
            yield return new WaitForSeconds(workingImpactDelay);
            blastInfo.position = impactPosition;
            // Lightning hits whatever stands under it, of any team, its attacker too.
            blastInfo.teamIndex = TeamIndex.None;
            blastInfo.attackerFiltering = AttackerFiltering.AlwaysHit;
            blastInfo.Fire();
            hasStruck = true;
            strikeIsActive = false;
            Destroy(gameObject, 1f);
        }

        public void SetupDefaultBlastInfo(ref BlastAttack blastInfo) => StandIn.Hooks.Chain<On.RoR2.LightningStrikeInstance.orig_SetupDefaultBlastInfo>()(this, ref blastInfo);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_SetupDefaultBlastInfo(ref BlastAttack blastInfo)
        {
            blastInfo ??= new BlastAttack();
            if (blastInfo.radius <= 0f) blastInfo.radius = blastRadius;
            if (blastInfo.baseDamage <= 0f) blastInfo.baseDamage = defaultBlastDamage * (Run.instance ? Run.instance.teamlessDamageCoefficient : 1f);
            blastRadius = blastInfo.radius;
        }

        public void HandleWarning() => StandIn.Hooks.Chain<On.RoR2.LightningStrikeInstance.orig_HandleWarning>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_HandleWarning() { hasWarned = true; }
    }

    /// <summary>Channels gold titans (Aurelionite) to fight beside the players.</summary>
    public static class GoldTitanManager
    {
        public static bool isFalseSonBossLunarShardBrokenMaster;
        public static CharacterSpawnCard goldTitanSpawnCard;
        public static int channeledTitanCount = 1;
        /// <summary>The placement rules that spawn requests were made with, in order.</summary>
        public static readonly List<DirectorPlacementRule> usedPlacementRules = new List<DirectorPlacementRule>();
        public static readonly List<GameObject> channeledTitans = new List<GameObject>();

        public static bool TryStartChannelingTitansServer(GameObject channeler, Vector3 approximatePosition) => StandIn.Hooks.Chain<On.RoR2.GoldTitanManager.orig_TryStartChannelingTitansServer>()(channeler, approximatePosition);
        // Local 3 is the placement rule (src's IL hook edits it right after its first store).
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool orig_TryStartChannelingTitansServer(GameObject channeler, Vector3 approximatePosition)
        {
            CharacterSpawnCard spawnCard = goldTitanSpawnCard;
            DirectorCore director = DirectorCore.instance;
            Xoroshiro128Plus rng = Run.instance ? new Xoroshiro128Plus(Run.instance.runRNG.nextUlong) : new Xoroshiro128Plus(0UL);
            DirectorPlacementRule placementRule = new DirectorPlacementRule
            {
                placementMode = DirectorPlacementRule.PlacementMode.Approximate,
                position = approximatePosition,
                minDistance = 20f,
                maxDistance = 80f
            };
            usedPlacementRules.Add(placementRule);
            if (spawnCard == null || director == null) return false;
            bool spawnedAny = false;
            for (int i = 0; i < channeledTitanCount; i++)
            {
                GameObject titan = director.TrySpawnObject(new DirectorSpawnRequest(spawnCard, placementRule, rng) { teamIndexOverride = TeamIndex.Player, ignoreTeamMemberLimit = true, summonerBodyObject = channeler });
                if (titan) { channeledTitans.Add(titan); spawnedAny = true; }
            }
            return spawnedAny;
        }
    }

    /// <summary>The Gilded Coast mission: its beacons and the boss fight's start.</summary>
    public class GoldshoresMissionController : MonoBehaviour
    {
        public static GoldshoresMissionController instance;
        public int beaconsActive;
        public int beaconCount = 4;
        public bool bossfightStarted;
        public int exitTransitionCalls;

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == (object)this) instance = null; }

        public void ActivateBeacon() { if (beaconsActive < beaconCount) beaconsActive++; }
        public void DeactivateBeacon() { if (beaconsActive > 0) beaconsActive--; }
        public void ExitTransitionIntoBossfight() { bossfightStarted = true; exitTransitionCalls++; }
    }

    /// <summary>The members of a squad of masters (an encounter's monsters); a member whose body dies leaves it.</summary>
    public class CombatSquad : MonoBehaviour
    {
        readonly List<CharacterMaster> members = new List<CharacterMaster>();
        public ReadOnlyCollection<CharacterMaster> readOnlyMembersList => members.AsReadOnly();
        public int memberCount => members.Count;
        public event Action onDefeatedServer;
        void OnEnable() => GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
        void OnDisable() => GlobalEventManager.onCharacterDeathGlobal -= OnCharacterDeath;
        void OnCharacterDeath(DamageReport report) { if (report.victimMaster) RemoveMember(report.victimMaster); }
        public void AddMember(CharacterMaster memberMaster) { if (memberMaster && !members.Contains(memberMaster)) members.Add(memberMaster); }
        public void RemoveMember(CharacterMaster memberMaster)
        {
            if (!members.Remove(memberMaster)) return;
            if (members.Count == 0) onDefeatedServer?.Invoke();
        }
    }

    /// <summary>An encounter's monsters: each spawn card's master (with its body) spawned at spawnPoint into the squad.</summary>
    public class ScriptedCombatEncounter : MonoBehaviour
    {
        public CombatSquad combatSquad;
        public bool hasSpawnedServer;
        public SpawnCard[] spawnCards = Array.Empty<SpawnCard>();
        public Transform spawnPoint;
        void Awake() { if (!combatSquad) combatSquad = GetComponent<CombatSquad>(); }
        public void BeginEncounter()
        {
            if (hasSpawnedServer) return;
            hasSpawnedServer = true;
            Transform point = spawnPoint ? spawnPoint : transform;
            foreach (SpawnCard card in spawnCards)
            {
                if (!card) continue;
                // A master with no team of its own fights on the Monster team.
                CharacterMaster cardMaster = card.prefab ? card.prefab.GetComponent<CharacterMaster>() : null;
                var request = new DirectorSpawnRequest(card, null, null);
                if (cardMaster && cardMaster.teamIndex == TeamIndex.None) request.teamIndexOverride = TeamIndex.Monster;
                GameObject spawned = card.DoSpawn(point.position, point.rotation, request).spawnedInstance;
                CharacterMaster master = spawned ? spawned.GetComponent<CharacterMaster>() : null;
                if (!master) continue;
                if (!master.hasBody) master.SpawnBody(point.position, point.rotation);
                if (combatSquad) combatSquad.AddMember(master);
            }
        }
    }

    public class BossGroup : MonoBehaviour
    {
        public CombatSquad combatSquad;
        public bool shouldDisplayHealthBarOnHud = true;
        void Awake() { if (!combatSquad) combatSquad = GetComponent<CombatSquad>(); }
    }

    /// <summary>The rock a titan raises: it follows its owner and fires at an interval on the server.</summary>
    public class TitanRockController : NetworkBehaviour
    {
        public GameObject owner;
        public CharacterBody ownerCharacterBody;
        public Transform targetTransform;
        public bool foundOwner;
        public Vector3 velocity;
        public float fireTimer;
        public float fireInterval = 1f;
        public float startDelay = 4f;
        public Vector3 targetOffset = new Vector3(0f, 12f, -4f);
        public int shotsFired;

        public void SetOwner(GameObject newOwner)
        {
            owner = newOwner;
            ownerCharacterBody = newOwner ? newOwner.GetComponent<CharacterBody>() : null;
        }

        public void Start() => StandIn.Hooks.Chain<On.RoR2.TitanRockController.orig_Start>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Start()
        {
            if (owner) targetTransform = owner.transform;
            fireTimer = startDelay;
        }

        public void FixedUpdate() => StandIn.Hooks.Chain<On.RoR2.TitanRockController.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            if (targetTransform)
            {
                foundOwner = true;
                transform.position = Vector3.SmoothDamp(transform.position, targetTransform.TransformPoint(targetOffset), ref velocity, 1f);
                transform.rotation = targetTransform.rotation;
            }
            else if (foundOwner)
            {
                foundOwner = false;
                Destroy(gameObject);
                return;
            }
            if (NetworkServer.active) FixedUpdateServer();
        }

        public void FixedUpdateServer() => StandIn.Hooks.Chain<On.RoR2.TitanRockController.orig_FixedUpdateServer>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdateServer()
        {
            if (!foundOwner) return;
            fireTimer -= Time.fixedDeltaTime;
            if (fireTimer <= 0f)
            {
                // In this stub a shot is only counted. The game's TitanRockController fires a
                // projectile at a target at this point.
                shotsFired++;
                fireTimer += fireInterval;
            }
        }
    }

    /// <summary>The void fields arena: beating it raises onBeatArena.</summary>
    public class ArenaMissionController : MonoBehaviour
    {
        public static ArenaMissionController instance;
        public static event Action onBeatArena;
        public int clearedRounds;
        public int totalRoundsMax = 9;

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == (object)this) instance = null; }
        void Start() { if (NetworkServer.active) OnStartServer(); }

        public void OnStartServer() => StandIn.Hooks.Chain<On.RoR2.ArenaMissionController.orig_OnStartServer>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnStartServer() { clearedRounds = 0; }

        public void EndRound()
        {
            clearedRounds++;
            if (clearedRounds >= totalRoundsMax) onBeatArena?.Invoke();
        }
    }

    /// <summary>The shrine of rebirth: where its portal opens.</summary>
    public class ShrineRebirthController : MonoBehaviour
    {
        public Transform acPortalPosition;
    }
}

namespace On.RoR2
{
    public static class MeridianEventTriggerInteraction
    {
        public delegate void orig_Start(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_Start Start { add => StandIn.Hooks.Add<orig_Start>(value); remove => StandIn.Hooks.Remove<orig_Start>(value); }

        public delegate void orig_SpawnOuterGeodes(global::RoR2.MeridianEventTriggerInteraction self, bool state, float spawnDelay);
        public delegate void hook_SpawnOuterGeodes(orig_SpawnOuterGeodes orig, global::RoR2.MeridianEventTriggerInteraction self, bool state, float spawnDelay);
        public static event hook_SpawnOuterGeodes SpawnOuterGeodes { add => StandIn.Hooks.Add<orig_SpawnOuterGeodes>(value); remove => StandIn.Hooks.Remove<orig_SpawnOuterGeodes>(value); }

        public delegate void orig_HandleFSBFPhase1State(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_HandleFSBFPhase1State(orig_HandleFSBFPhase1State orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_HandleFSBFPhase1State HandleFSBFPhase1State { add => StandIn.Hooks.Add<orig_HandleFSBFPhase1State>(value); remove => StandIn.Hooks.Remove<orig_HandleFSBFPhase1State>(value); }

        public delegate void orig_HandleFSBFPhase2State(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_HandleFSBFPhase2State(orig_HandleFSBFPhase2State orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_HandleFSBFPhase2State HandleFSBFPhase2State { add => StandIn.Hooks.Add<orig_HandleFSBFPhase2State>(value); remove => StandIn.Hooks.Remove<orig_HandleFSBFPhase2State>(value); }

        public delegate void orig_HandleFSBFPhase3State(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_HandleFSBFPhase3State(orig_HandleFSBFPhase3State orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_HandleFSBFPhase3State HandleFSBFPhase3State { add => StandIn.Hooks.Add<orig_HandleFSBFPhase3State>(value); remove => StandIn.Hooks.Remove<orig_HandleFSBFPhase3State>(value); }

        public delegate void orig_HandleMeridianEventClearedState(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_HandleMeridianEventClearedState(orig_HandleMeridianEventClearedState orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_HandleMeridianEventClearedState HandleMeridianEventClearedState { add => StandIn.Hooks.Add<orig_HandleMeridianEventClearedState>(value); remove => StandIn.Hooks.Remove<orig_HandleMeridianEventClearedState>(value); }

        public delegate void orig_OnMiddleRingStartFalling(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_OnMiddleRingStartFalling(orig_OnMiddleRingStartFalling orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_OnMiddleRingStartFalling OnMiddleRingStartFalling { add => StandIn.Hooks.Add<orig_OnMiddleRingStartFalling>(value); remove => StandIn.Hooks.Remove<orig_OnMiddleRingStartFalling>(value); }

        public delegate void orig_OnOuterRingStartFalling(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_OnOuterRingStartFalling(orig_OnOuterRingStartFalling orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_OnOuterRingStartFalling OnOuterRingStartFalling { add => StandIn.Hooks.Add<orig_OnOuterRingStartFalling>(value); remove => StandIn.Hooks.Remove<orig_OnOuterRingStartFalling>(value); }

        public delegate void orig_HandleEventClearedFX(global::RoR2.MeridianEventTriggerInteraction self);
        public delegate void hook_HandleEventClearedFX(orig_HandleEventClearedFX orig, global::RoR2.MeridianEventTriggerInteraction self);
        public static event hook_HandleEventClearedFX HandleEventClearedFX { add => StandIn.Hooks.Add<orig_HandleEventClearedFX>(value); remove => StandIn.Hooks.Remove<orig_HandleEventClearedFX>(value); }
    }

    public static class MeridianEventLightningTrigger
    {
        public delegate void orig_Start(global::RoR2.MeridianEventLightningTrigger self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.MeridianEventLightningTrigger self);
        public static event hook_Start Start { add => StandIn.Hooks.Add<orig_Start>(value); remove => StandIn.Hooks.Remove<orig_Start>(value); }
    }

    public static class LightningStrikeInstance
    {
        public delegate void orig_SetupDefaultBlastInfo(global::RoR2.LightningStrikeInstance self, ref global::RoR2.BlastAttack blastInfo);
        public delegate void hook_SetupDefaultBlastInfo(orig_SetupDefaultBlastInfo orig, global::RoR2.LightningStrikeInstance self, ref global::RoR2.BlastAttack blastInfo);
        public static event hook_SetupDefaultBlastInfo SetupDefaultBlastInfo { add => StandIn.Hooks.Add<orig_SetupDefaultBlastInfo>(value); remove => StandIn.Hooks.Remove<orig_SetupDefaultBlastInfo>(value); }

        public delegate void orig_HandleWarning(global::RoR2.LightningStrikeInstance self);
        public delegate void hook_HandleWarning(orig_HandleWarning orig, global::RoR2.LightningStrikeInstance self);
        public static event hook_HandleWarning HandleWarning { add => StandIn.Hooks.Add<orig_HandleWarning>(value); remove => StandIn.Hooks.Remove<orig_HandleWarning>(value); }
    }

    public static class GoldTitanManager
    {
        public delegate bool orig_TryStartChannelingTitansServer(global::UnityEngine.GameObject channeler, global::UnityEngine.Vector3 approximatePosition);
        public delegate bool hook_TryStartChannelingTitansServer(orig_TryStartChannelingTitansServer orig, global::UnityEngine.GameObject channeler, global::UnityEngine.Vector3 approximatePosition);
        public static event hook_TryStartChannelingTitansServer TryStartChannelingTitansServer { add => StandIn.Hooks.Add<orig_TryStartChannelingTitansServer>(value); remove => StandIn.Hooks.Remove<orig_TryStartChannelingTitansServer>(value); }
    }

    public static class TitanRockController
    {
        public delegate void orig_Start(global::RoR2.TitanRockController self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.TitanRockController self);
        public static event hook_Start Start { add => StandIn.Hooks.Add<orig_Start>(value); remove => StandIn.Hooks.Remove<orig_Start>(value); }

        public delegate void orig_FixedUpdate(global::RoR2.TitanRockController self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.TitanRockController self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }

        public delegate void orig_FixedUpdateServer(global::RoR2.TitanRockController self);
        public delegate void hook_FixedUpdateServer(orig_FixedUpdateServer orig, global::RoR2.TitanRockController self);
        public static event hook_FixedUpdateServer FixedUpdateServer { add => StandIn.Hooks.Add<orig_FixedUpdateServer>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdateServer>(value); }
    }

    public static class ArenaMissionController
    {
        public delegate void orig_OnStartServer(global::RoR2.ArenaMissionController self);
        public delegate void hook_OnStartServer(orig_OnStartServer orig, global::RoR2.ArenaMissionController self);
        public static event hook_OnStartServer OnStartServer { add => StandIn.Hooks.Add<orig_OnStartServer>(value); remove => StandIn.Hooks.Remove<orig_OnStartServer>(value); }
    }
}

namespace IL.RoR2
{
    public static class MeridianEventTriggerInteraction
    {
        public static event MonoMod.Cil.ILContext.Manipulator OnMiddleRingStartFalling { add => StandIn.ILHooks.Add<global::On.RoR2.MeridianEventTriggerInteraction.orig_OnMiddleRingStartFalling>(value); remove => StandIn.ILHooks.Remove<global::On.RoR2.MeridianEventTriggerInteraction.orig_OnMiddleRingStartFalling>(value); }
        public static event MonoMod.Cil.ILContext.Manipulator OnOuterRingStartFalling { add => StandIn.ILHooks.Add<global::On.RoR2.MeridianEventTriggerInteraction.orig_OnOuterRingStartFalling>(value); remove => StandIn.ILHooks.Remove<global::On.RoR2.MeridianEventTriggerInteraction.orig_OnOuterRingStartFalling>(value); }
        public static event MonoMod.Cil.ILContext.Manipulator HandleEventClearedFX { add => StandIn.ILHooks.Add<global::On.RoR2.MeridianEventTriggerInteraction.orig_HandleEventClearedFX>(value); remove => StandIn.ILHooks.Remove<global::On.RoR2.MeridianEventTriggerInteraction.orig_HandleEventClearedFX>(value); }
    }

    public static class GoldTitanManager
    {
        public static event MonoMod.Cil.ILContext.Manipulator TryStartChannelingTitansServer { add => StandIn.ILHooks.Add<global::On.RoR2.GoldTitanManager.orig_TryStartChannelingTitansServer>(value); remove => StandIn.ILHooks.Remove<global::On.RoR2.GoldTitanManager.orig_TryStartChannelingTitansServer>(value); }
    }
}
