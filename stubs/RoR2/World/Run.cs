// Stand-in for the game's run and stage: Run (difficulty, stage counts, seeded generators, event flags,
// expansions, unlocks), Stage, SceneDef, SceneInfo, SceneCatalog, DifficultyIndex/DifficultyCatalog,
// Xoroshiro128Plus (a real seeded generator), WeightedSelection<T>, artifacts, unlockables, expansions
// and entitlements.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.ExpansionManagement;
using RoR2.Navigation;
using UnityEngine;

namespace RoR2
{
    public enum DifficultyIndex { Invalid = -1, Easy = 0, Normal = 1, Hard = 2, Eclipse1 = 3, Eclipse2, Eclipse3, Eclipse4, Eclipse5, Eclipse6, Eclipse7, Eclipse8, Count }

    public class DifficultyDef
    {
        public float scalingValue;
        public string nameToken;
        public DifficultyDef(float scalingValue, string nameToken) { this.scalingValue = scalingValue; this.nameToken = nameToken; }
    }

    public static class DifficultyCatalog
    {
        public static DifficultyDef GetDifficultyDef(DifficultyIndex index)
            => index == DifficultyIndex.Easy ? new DifficultyDef(1f, "DIFFICULTY_EASY_NAME")
             : index == DifficultyIndex.Normal ? new DifficultyDef(2f, "DIFFICULTY_NORMAL_NAME")
             : new DifficultyDef(3f, "DIFFICULTY_" + index.ToString().ToUpperInvariant() + "_NAME");
    }

    /// <summary>A seeded xoroshiro128+ generator (state seeded from one ulong by splitmix64).</summary>
    public class Xoroshiro128Plus
    {
        ulong state0, state1;

        public Xoroshiro128Plus(ulong seed) { ResetSeed(seed); }
        public Xoroshiro128Plus(Xoroshiro128Plus other) { state0 = other.state0; state1 = other.state1; }

        public void ResetSeed(ulong seed)
        {
            ulong x = seed;
            state0 = SplitMix(ref x);
            state1 = SplitMix(ref x);
        }
        static ulong SplitMix(ref ulong x)
        {
            ulong z = x += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }
        static ulong RotateLeft(ulong x, int k) => (x << k) | (x >> (64 - k));

        public ulong Next()
        {
            ulong s0 = state0, s1 = state1;
            ulong result = s0 + s1;
            s1 ^= s0;
            state0 = RotateLeft(s0, 55) ^ s1 ^ (s1 << 14);
            state1 = RotateLeft(s1, 36);
            return result;
        }

        public ulong nextUlong => Next();
        public long nextLong => (long)Next();
        public uint nextUint => (uint)Next();
        public int nextInt => (int)Next();
        public bool nextBool => (Next() & 1UL) != 0;
        /// <summary>A float in [0, 1].</summary>
        public float nextNormalizedFloat => (float)((Next() >> 11) * (1.0 / 9007199254740992.0));
        public float RangeFloat(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * nextNormalizedFloat;
        public int RangeInt(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : minInclusive + (int)(Next() % (ulong)(maxExclusive - minInclusive));
        public T NextElementUniform<T>(T[] array) => array[RangeInt(0, array.Length)];
        public T NextElementUniform<T>(List<T> list) => list[RangeInt(0, list.Count)];
        public Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(RangeFloat(-1f, 1f), RangeFloat(-1f, 1f), RangeFloat(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }

    /// <summary>Choices with weights; Evaluate(r in [0,1)) picks one in proportion to its weight.</summary>
    public class WeightedSelection<T>
    {
        public struct ChoiceInfo
        {
            public T value;
            public float weight;
        }

        public ChoiceInfo[] choices;
        int count;
        public float totalWeight { get { float t = 0f; for (int i = 0; i < count; i++) t += choices[i].weight; return t; } }
        public int Count => count;

        public WeightedSelection(int capacity = 8) { choices = new ChoiceInfo[capacity]; }

        public void AddChoice(T value, float weight) => AddChoice(new ChoiceInfo { value = value, weight = weight });
        public void AddChoice(ChoiceInfo choice)
        {
            if (count == choices.Length) Array.Resize(ref choices, Math.Max(8, count * 2));
            choices[count++] = choice;
        }
        public void RemoveChoice(int index)
        {
            for (int i = index; i < count - 1; i++) choices[i] = choices[i + 1];
            count--;
            choices[count] = default;
        }
        public void Clear() { for (int i = 0; i < count; i++) choices[i] = default; count = 0; }
        public ChoiceInfo GetChoice(int i) => choices[i];

        public int EvaluateToChoiceIndex(float normalizedIndex)
        {
            float total = totalWeight;
            if (count == 0 || total <= 0f) return -1;
            float target = normalizedIndex * total, sum = 0f;
            for (int i = 0; i < count; i++)
            {
                sum += choices[i].weight;
                if (target < sum) return i;
            }
            return count - 1;
        }
        public T Evaluate(float normalizedIndex) { int i = EvaluateToChoiceIndex(normalizedIndex); return i < 0 ? default : choices[i].value; }
    }

    public class SceneDef : ScriptableObject
    {
        public string cachedName = "";
        public string baseSceneNameOverride;
        public string nameToken;
        public int stageOrder;
        public string baseSceneName => string.IsNullOrEmpty(baseSceneNameOverride) ? cachedName : baseSceneNameOverride;
    }

    public static class SceneCatalog
    {
        static readonly List<SceneDef> sceneDefs = new List<SceneDef>();
        public static SceneDef mostRecentSceneDef;
        public static void Register(SceneDef def) { if (!sceneDefs.Contains(def)) sceneDefs.Add(def); }
        public static SceneDef GetSceneDefFromSceneName(string name) => sceneDefs.FirstOrDefault(d => d.cachedName == name);
        public static IEnumerable<SceneDef> allSceneDefs => sceneDefs;
    }

    /// <summary>The scene's own information: its SceneDef and its node graphs.</summary>
    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;
        public SceneDef sceneDef;
        public NodeGraph groundNodes = new NodeGraph();
        public NodeGraph airNodes = new NodeGraph();

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == (object)this) instance = null; }

        public NodeGraph GetNodeGraph(MapNodeGroup.GraphType graphType) => graphType == MapNodeGroup.GraphType.Air ? airNodes : groundNodes;
    }

    /// <summary>The current stage: raises onStageStartGlobal when it starts.</summary>
    public class Stage : MonoBehaviour
    {
        public static Stage instance;
        public static event Action<Stage> onStageStartGlobal;
        public static event Action<Stage> onServerStageBegin;
        public SceneDef sceneDef;
        public float entryDifficultyCoefficient = 1f;
        public float entryTime;

        void Awake() { instance = this; }
        void Start()
        {
            if (sceneDef == null && SceneInfo.instance) sceneDef = SceneInfo.instance.sceneDef;
            if (Run.instance) entryDifficultyCoefficient = Run.instance.difficultyCoefficient;
            entryTime = Time.time;
            SceneCatalog.mostRecentSceneDef = sceneDef;
            onServerStageBegin?.Invoke(this);
            onStageStartGlobal?.Invoke(this);
        }
        void OnDestroy() { if (instance == (object)this) instance = null; }
    }

    /// <summary>
    /// The run: difficulty and its coefficient, stage counts, the seeded generators, event flags,
    /// expansions and unlocks. Raises onRunStartGlobal in Start and onRunDestroyGlobal when destroyed.
    /// </summary>
    public class Run : MonoBehaviour
    {
        /// <summary>A moment on the fixed clock.</summary>
        public struct FixedTimeStamp
        {
            public readonly float t;
            public FixedTimeStamp(float t) { this.t = t; }
            public static FixedTimeStamp now => new FixedTimeStamp(Time.fixedTime);
            public static readonly FixedTimeStamp zero = new FixedTimeStamp(0f);
            public static readonly FixedTimeStamp positiveInfinity = new FixedTimeStamp(float.PositiveInfinity);
            public float timeSince => Time.fixedTime - t;
            public float timeUntil => t - Time.fixedTime;
            public bool hasPassed => Time.fixedTime >= t;
            public bool isInfinity => float.IsInfinity(t);
            public static FixedTimeStamp operator +(FixedTimeStamp a, float b) => new FixedTimeStamp(a.t + b);
            public static FixedTimeStamp operator -(FixedTimeStamp a, float b) => new FixedTimeStamp(a.t - b);
        }

        public static Run instance;
        public static event Action<Run> onRunStartGlobal;
        public static event Action<Run> onRunDestroyGlobal;

        public ulong seed = 1;
        public DifficultyIndex selectedDifficulty = DifficultyIndex.Normal;
        public int stageClearCount;
        /// <summary>The loops passed (a run may clear more stages than a loop holds before it loops).</summary>
        public int loopClearCount;
        public int stageClearCountInCurrentLoop => stageClearCount - loopClearCount * stageClearsPerLoop;
        public const int stageClearsPerLoop = 5;
        public float difficultyCoefficient = 1f;
        public float compensatedDifficultyCoefficient => difficultyCoefficient;
        public float teamlessDamageCoefficient = 1f;
        public Xoroshiro128Plus runRNG;
        public Xoroshiro128Plus nextStageRng;
        public Xoroshiro128Plus stageRng;
        public Xoroshiro128Plus treasureRng;
        public Xoroshiro128Plus bossRewardRng;
        public readonly List<ExpansionDef> enabledExpansions = new List<ExpansionDef>();
        public readonly HashSet<string> eventFlags = new HashSet<string>();
        /// <summary>The unlockables granted to the participating players, in order.</summary>
        public readonly List<UnlockableDef> grantedUnlocks = new List<UnlockableDef>();

        void Awake()
        {
            instance = this;
            SetSeed(seed);
        }
        public void SetSeed(ulong newSeed)
        {
            seed = newSeed;
            runRNG = new Xoroshiro128Plus(seed);
            nextStageRng = new Xoroshiro128Plus(runRNG.nextUlong);
            stageRng = new Xoroshiro128Plus(nextStageRng.nextUlong);
            treasureRng = new Xoroshiro128Plus(runRNG.nextUlong);
            bossRewardRng = new Xoroshiro128Plus(runRNG.nextUlong);
        }
        void Start() { onRunStartGlobal?.Invoke(this); }
        void OnDestroy()
        {
            onRunDestroyGlobal?.Invoke(this);
            if (instance == (object)this) instance = null;
        }

        /// <summary>Moves to the next stage: one more stage cleared, a fresh stage generator.</summary>
        public void AdvanceStage()
        {
            stageClearCount++;
            stageRng = new Xoroshiro128Plus(nextStageRng.nextUlong);
        }

        public int GetDifficultyScaledCost(int baseCost) => GetDifficultyScaledCost(baseCost, difficultyCoefficient);
        public int GetDifficultyScaledCost(int baseCost, float difficulty) => (int)(baseCost * Mathf.Pow(difficulty, 1.25f));

        public bool IsExpansionEnabled(ExpansionDef expansionDef) => expansionDef != null && enabledExpansions.Contains(expansionDef);
        public bool GetEventFlag(string name) => eventFlags.Contains(name);
        public void SetEventFlag(string name) => eventFlags.Add(name);
        public void ResetEventFlag(string name) => eventFlags.Remove(name);

        public void GrantUnlockToAllParticipatingPlayers(UnlockableDef unlockableDef)
        {
            if (unlockableDef == null) return;
            grantedUnlocks.Add(unlockableDef);
            foreach (LocalUser user in LocalUserManager.readOnlyLocalUsersList)
                user.userProfile?.GrantUnlockable(unlockableDef);
        }
        public void GrantUnlockToSinglePlayer(UnlockableDef unlockableDef, CharacterBody body) => GrantUnlockToAllParticipatingPlayers(unlockableDef);
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public Sprite achievementIcon;
        public int sortScore;
        public bool hidden;
        public UnlockableIndex index = UnlockableIndex.None;
    }

    public enum UnlockableIndex { None = -1 }

    public static class UnlockableCatalog
    {
        static readonly List<UnlockableDef> defs = new List<UnlockableDef>();
        public static void Register(UnlockableDef def) { if (def != null && !defs.Contains(def)) { def.index = (UnlockableIndex)defs.Count; defs.Add(def); } }
        public static UnlockableDef GetUnlockableDef(string name) => defs.FirstOrDefault(d => d.cachedName == name);
        public static UnlockableDef GetUnlockableDef(UnlockableIndex index) => (int)index >= 0 && (int)index < defs.Count ? defs[(int)index] : null;
        public static int unlockableCount => defs.Count;
    }

    public enum ArtifactIndex { None = -1 }

    public class ArtifactDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public string descriptionToken;
        public Sprite smallIconSelectedSprite;
        public Sprite smallIconDeselectedSprite;
        public UnlockableDef unlockableDef;
        public ExpansionDef requiredExpansion;
        public GameObject pickupModelPrefab;
        public ArtifactIndex artifactIndex = ArtifactIndex.None;
    }

    /// <summary>Which artifacts the current run has on.</summary>
    public class RunArtifactManager : MonoBehaviour
    {
        public static RunArtifactManager instance;
        public static event Action<RunArtifactManager, ArtifactDef> onArtifactEnabledGlobal;
        public static event Action<RunArtifactManager, ArtifactDef> onArtifactDisabledGlobal;
        readonly HashSet<ArtifactDef> enabled = new HashSet<ArtifactDef>();

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == (object)this) instance = null; }

        public bool IsArtifactEnabled(ArtifactDef artifactDef) => artifactDef != null && enabled.Contains(artifactDef);
        public void SetArtifactEnabledServer(ArtifactDef artifactDef, bool newEnabled)
        {
            if (artifactDef == null) return;
            if (newEnabled ? enabled.Add(artifactDef) : enabled.Remove(artifactDef))
                (newEnabled ? onArtifactEnabledGlobal : onArtifactDisabledGlobal)?.Invoke(this, artifactDef);
        }
    }
}

namespace RoR2.ExpansionManagement
{
    public class ExpansionDef : ScriptableObject
    {
        public string nameToken;
        public RoR2.EntitlementManagement.EntitlementDef requiredEntitlement;
    }
}

namespace RoR2.EntitlementManagement
{
    public class EntitlementDef : ScriptableObject
    {
        public string nameToken;
    }

    /// <summary>Who owns which entitlements (the local and the network users alike, one host).</summary>
    public class EntitlementTracker
    {
        public readonly HashSet<EntitlementDef> owned = new HashSet<EntitlementDef>();
        public bool AnyUserHasEntitlement(EntitlementDef entitlementDef) => entitlementDef != null && owned.Contains(entitlementDef);
        public void Grant(EntitlementDef entitlementDef) => owned.Add(entitlementDef);
    }

    public static class EntitlementManager
    {
        public static readonly EntitlementTracker localUserEntitlementTracker = new EntitlementTracker();
        public static readonly EntitlementTracker networkUserEntitlementTracker = new EntitlementTracker();
    }
}
