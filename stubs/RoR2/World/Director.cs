// Stand-in for the game's directors and spawning: SpawnCard (and its character/interactable kinds),
// DirectorPlacementRule, DirectorSpawnRequest, DirectorCore (TrySpawnObject places and instantiates),
// DirectorCard, SceneDirector (interactable cards, credits, PopulateScene), ClassicStageInfo (the stage's
// monster cards), CombatDirector (monster cards, combat shrine activation), and the navigation graph
// (RoR2.Navigation) placement reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2.Navigation;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum HullClassification { Human, Golem, BeetleQueen, Count }

    [Flags]
    public enum HullMask { None = 0, Human = 1, Golem = 2, BeetleQueen = 4 }

    public class SpawnCard : ScriptableObject
    {
        public struct SpawnResult
        {
            public GameObject spawnedInstance;
            public DirectorSpawnRequest spawnRequest;
            public Vector3 position;
            public Quaternion rotation;
            public bool success;
        }

        public GameObject prefab;
        public int directorCreditCost;
        public HullClassification hullSize;
        public bool sendOverNetwork = true;

        /// <summary>Instantiates the prefab at the place given.</summary>
        public virtual SpawnResult DoSpawn(Vector3 position, Quaternion rotation, DirectorSpawnRequest spawnRequest)
        {
            if (!prefab) return new SpawnResult { spawnRequest = spawnRequest, position = position, rotation = rotation };
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            if (sendOverNetwork) NetworkServer.Spawn(instance);
            return new SpawnResult { spawnedInstance = instance, spawnRequest = spawnRequest, position = position, rotation = rotation, success = true };
        }
    }

    public class InteractableSpawnCard : SpawnCard
    {
        public bool orientToFloor;
        public bool skipSpawnWhenSacrificeArtifactEnabled;
        public float weightScalarWhenSacrificeArtifactEnabled = 1f;
        public int maxSpawnsPerStage = -1;
    }

    public class CharacterSpawnCard : SpawnCard
    {
        public bool noElites;
        public bool forbiddenAsBoss;

        /// <summary>Spawns the master (on the request's team, if it overrides one) and its body at the place given.</summary>
        public override SpawnResult DoSpawn(Vector3 position, Quaternion rotation, DirectorSpawnRequest spawnRequest)
        {
            SpawnResult result = base.DoSpawn(position, rotation, spawnRequest);
            CharacterMaster master = result.spawnedInstance ? result.spawnedInstance.GetComponent<CharacterMaster>() : null;
            if (!master) return result;
            if (spawnRequest != null && spawnRequest.teamIndexOverride.HasValue) master.teamIndex = spawnRequest.teamIndexOverride.Value;
            master.SpawnBody(position, rotation);
            return result;
        }
    }

    public class DirectorPlacementRule
    {
        public enum PlacementMode { Direct, Approximate, ApproximateSimple, NearestNode, Random }

        public PlacementMode placementMode;
        public Transform spawnOnTarget;
        public Vector3 position;
        public float minDistance;
        public float maxDistance;
        public bool preventOverhead;

        public Vector3 targetPosition => spawnOnTarget ? spawnOnTarget.position : position;
    }

    public class DirectorSpawnRequest
    {
        public SpawnCard spawnCard;
        public DirectorPlacementRule placementRule;
        public Xoroshiro128Plus rng;
        public GameObject summonerBodyObject;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit;
        public bool forbiddenAsBoss;
        public Action<SpawnCard.SpawnResult> onSpawnedServer;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            this.spawnCard = spawnCard;
            this.placementRule = placementRule;
            this.rng = rng;
        }
    }

    /// <summary>
    /// Places and spawns what a spawn request asks for: Direct at the target, Approximate/NearestNode
    /// between min and max distance of it (on the flat ground), Random on a ground node or near the origin.
    /// </summary>
    public class DirectorCore : MonoBehaviour
    {
        public static DirectorCore instance;
        /// <summary>Every request handed to TrySpawnObject, in order, with what it gave.</summary>
        public readonly List<(DirectorSpawnRequest request, GameObject spawned)> spawnRequests = new List<(DirectorSpawnRequest, GameObject)>();

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == (object)this) instance = null; }

        /// <summary>
        /// Placement cannot fail in this stub, because there is no node occupancy, hull, overhead
        /// or team member limit check. A card with a prefab always spawns here, while the game's
        /// director returns null when no fitting node is found.
        /// </summary>
        public GameObject TrySpawnObject(DirectorSpawnRequest directorSpawnRequest)
        {
            SpawnCard card = directorSpawnRequest.spawnCard;
            DirectorPlacementRule rule = directorSpawnRequest.placementRule ?? new DirectorPlacementRule();
            Xoroshiro128Plus rng = directorSpawnRequest.rng ?? new Xoroshiro128Plus(0UL);
            GameObject spawned = null;
            if (card != null)
            {
                Vector3 position = Place(rule, rng);
                Quaternion rotation = rule.placementMode == DirectorPlacementRule.PlacementMode.Direct && rule.spawnOnTarget ? rule.spawnOnTarget.rotation : Quaternion.Euler(0f, rng.RangeFloat(0f, 360f), 0f);
                SpawnCard.SpawnResult result = card.DoSpawn(position, rotation, directorSpawnRequest);
                spawned = result.spawnedInstance;
                directorSpawnRequest.onSpawnedServer?.Invoke(result);
            }
            spawnRequests.Add((directorSpawnRequest, spawned));
            return spawned;
        }

        static Vector3 Place(DirectorPlacementRule rule, Xoroshiro128Plus rng)
        {
            switch (rule.placementMode)
            {
                case DirectorPlacementRule.PlacementMode.Direct:
                    return rule.targetPosition;
                case DirectorPlacementRule.PlacementMode.Random:
                    {
                        NodeGraph graph = SceneInfo.instance ? SceneInfo.instance.groundNodes : null;
                        if (graph != null && graph.nodes.Count > 0) return graph.nodes[rng.RangeInt(0, graph.nodes.Count)];
                        return Around(Vector3.zero, 0f, 100f, rng);
                    }
                default:
                    // Approximate, ApproximateSimple and NearestNode all land here, with no node
                    // lookup as the game would do. The result is a point at a random angle and
                    // distance on a flat ring at the target's height. For example, the combat
                    // shrine's rule with min 5 and max 30 gives a point 5 to 30 units out, level
                    // with the director.
                    return Around(rule.targetPosition, rule.minDistance, Math.Max(rule.minDistance, rule.maxDistance), rng);
            }
        }

        static Vector3 Around(Vector3 center, float min, float max, Xoroshiro128Plus rng)
        {
            float angle = rng.RangeFloat(0f, 2f * Mathf.PI);
            float distance = rng.RangeFloat(min, max);
            return new Vector3(center.x + Mathf.Cos(angle) * distance, center.y, center.z + Mathf.Sin(angle) * distance);
        }
    }

    public class DirectorCard
    {
        public SpawnCard spawnCard;
        public int selectionWeight = 1;
        public int minimumStageCompletions;
        public bool preventOverhead;
        public int cost => spawnCard ? spawnCard.directorCreditCost : 0;
        /// <summary>
        /// Only the spawn card and the stage clear count are checked. The game's card also checks
        /// its required and forbidden unlockables.
        /// </summary>
        public bool IsAvailable() => spawnCard && (!Run.instance || Run.instance.stageClearCount >= minimumStageCompletions);
        public SpawnCard GetSpawnCard() => spawnCard;
    }

    /// <summary>
    /// Populates a stage on the server: raises onPrePopulateSceneServer, then spends interactableCredit
    /// on cards drawn from GenerateInteractableCardSelection.
    /// </summary>
    public class SceneDirector : MonoBehaviour
    {
        public static event Action<SceneDirector> onPrePopulateSceneServer;
        public static event Action<SceneDirector> onPostPopulateSceneServer;
        public int interactableCredit;
        public int monsterCredit;
        public Xoroshiro128Plus rng;
        /// <summary>The stage's interactable cards (what the game's card categories hold).</summary>
        public List<DirectorCard> interactableCards = new List<DirectorCard>();

        void Start()
        {
            if (!NetworkServer.active) return;
            rng ??= new Xoroshiro128Plus(Run.instance ? Run.instance.stageRng.nextUlong : 0UL);
            onPrePopulateSceneServer?.Invoke(this);
            PopulateScene();
            onPostPopulateSceneServer?.Invoke(this);
        }

        public WeightedSelection<DirectorCard> GenerateInteractableCardSelection() => StandIn.Hooks.Chain<On.RoR2.SceneDirector.orig_GenerateInteractableCardSelection>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeightedSelection<DirectorCard> orig_GenerateInteractableCardSelection()
        {
            var selection = new WeightedSelection<DirectorCard>();
            foreach (DirectorCard card in interactableCards)
                if (card != null && card.IsAvailable()) selection.AddChoice(card, card.selectionWeight);
            return selection;
        }

        public void PopulateScene() => StandIn.Hooks.Chain<On.RoR2.SceneDirector.orig_PopulateScene>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_PopulateScene()
        {
            rng ??= new Xoroshiro128Plus(0UL);
            WeightedSelection<DirectorCard> selection = GenerateInteractableCardSelection();
            if (!DirectorCore.instance) return;
            // The loop stops at the first card it draws that costs more than the remaining credit,
            // even if cheaper cards remain. The game draws only among cards the remaining credit
            // covers. This stub also places no teleporter and never spends monsterCredit, unlike
            // the game's scene director.
            while (interactableCredit > 0)
            {
                DirectorCard card = selection.Evaluate(rng.nextNormalizedFloat);
                if (card == null || card.cost > interactableCredit) break;
                interactableCredit -= card.cost;
                DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(card.GetSpawnCard(), new DirectorPlacementRule { placementMode = DirectorPlacementRule.PlacementMode.Random }, rng));
            }
        }
    }

    /// <summary>The stage's own monster cards, which its combat directors draw from.</summary>
    public class ClassicStageInfo : MonoBehaviour
    {
        public static ClassicStageInfo instance;
        public List<DirectorCard> monsterCards = new List<DirectorCard>();

        void Awake() { instance = this; }
        void OnDestroy() { if (instance == (object)this) instance = null; }
    }

    /// <summary>Spends monster credit on monster cards (its own, or else the stage's); the combat shrine asks it for one card and a wave of it.</summary>
    public class CombatDirector : MonoBehaviour
    {
        public float creditMultiplier = 1f;
        public float monsterCredit;
        public Xoroshiro128Plus rng;
        public TeamIndex teamIndex = TeamIndex.Monster;
        public List<DirectorCard> monsterCards = new List<DirectorCard>();
        public DirectorCard currentMonsterCard;
        /// <summary>The combat shrine activations, in order.</summary>
        public readonly List<(Interactor interactor, float monsterCredit, DirectorCard card)> shrineActivations = new List<(Interactor, float, DirectorCard)>();
        public readonly List<GameObject> spawnedMasters = new List<GameObject>();

        public void Awake() => StandIn.Hooks.Chain<On.RoR2.CombatDirector.orig_Awake>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Awake()
        {
            rng ??= new Xoroshiro128Plus(Run.instance ? Run.instance.stageRng.nextUlong : 0UL);
        }

        /// <summary>A card drawn by weight among the available ones that the credit can pay for at least once.</summary>
        public DirectorCard SelectMonsterCardForCombatShrine(float monsterCredit)
        {
            var selection = new WeightedSelection<DirectorCard>();
            foreach (DirectorCard card in monsterCards.Count > 0 || !ClassicStageInfo.instance ? monsterCards : ClassicStageInfo.instance.monsterCards)
                if (card != null && card.IsAvailable() && card.cost <= monsterCredit) selection.AddChoice(card, card.selectionWeight);
            if (selection.Count == 0) return null;
            return selection.Evaluate((rng ??= new Xoroshiro128Plus(0UL)).nextNormalizedFloat);
        }

        /// <summary>Spends the credit on as many of the card's monster as it pays for, near this director.</summary>
        public void CombatShrineActivation(Interactor interactor, float monsterCredit, DirectorCard chosenDirectorCard)
        {
            // The stub spawns the whole wave at once within this call. The game's director only
            // adds the credit and overrides its current card, then spends the credit over later
            // updates.
            shrineActivations.Add((interactor, monsterCredit, chosenDirectorCard));
            currentMonsterCard = chosenDirectorCard;
            this.monsterCredit += monsterCredit;
            if (chosenDirectorCard == null || chosenDirectorCard.cost <= 0 || !DirectorCore.instance) return;
            while (this.monsterCredit >= chosenDirectorCard.cost)
            {
                this.monsterCredit -= chosenDirectorCard.cost;
                var request = new DirectorSpawnRequest(chosenDirectorCard.GetSpawnCard(), new DirectorPlacementRule
                {
                    placementMode = DirectorPlacementRule.PlacementMode.Approximate,
                    spawnOnTarget = transform,
                    minDistance = 5f,
                    maxDistance = 30f
                }, rng ??= new Xoroshiro128Plus(0UL)) { teamIndexOverride = teamIndex };
                GameObject spawned = DirectorCore.instance.TrySpawnObject(request);
                if (spawned) spawnedMasters.Add(spawned);
            }
        }
    }
}

namespace RoR2.Navigation
{
    public class MapNodeGroup : MonoBehaviour
    {
        public enum GraphType { Ground, Air, Rail }
        public GraphType graphType;
    }

    /// <summary>A navigation graph: node positions (the stand-in's world is flat ground).</summary>
    public class NodeGraph : ScriptableObject
    {
        public struct NodeIndex : IEquatable<NodeIndex>
        {
            public int nodeIndex;
            public static readonly NodeIndex invalid = new NodeIndex(-1);
            public NodeIndex(int nodeIndex) { this.nodeIndex = nodeIndex; }
            public bool Equals(NodeIndex other) => nodeIndex == other.nodeIndex;
            public override bool Equals(object obj) => obj is NodeIndex n && Equals(n);
            public override int GetHashCode() => nodeIndex;
            public static bool operator ==(NodeIndex a, NodeIndex b) => a.nodeIndex == b.nodeIndex;
            public static bool operator !=(NodeIndex a, NodeIndex b) => a.nodeIndex != b.nodeIndex;
        }

        public readonly List<Vector3> nodes = new List<Vector3>();

        public NodeIndex AddNode(Vector3 position) { nodes.Add(position); return new NodeIndex(nodes.Count - 1); }
        public int GetNodeCount() => nodes.Count;

        public bool GetNodePosition(NodeIndex nodeIndex, out Vector3 position)
        {
            if (nodeIndex.nodeIndex >= 0 && nodeIndex.nodeIndex < nodes.Count) { position = nodes[nodeIndex.nodeIndex]; return true; }
            position = Vector3.zero;
            return false;
        }

        /// <summary>
        /// The hull mask is ignored, so every node in range counts. The game's graph skips nodes
        /// that are forbidden to the hull.
        /// </summary>
        public List<NodeIndex> FindNodesInRange(Vector3 position, float minRange, float maxRange, HullMask hullMask)
        {
            var found = new List<NodeIndex>();
            for (int i = 0; i < nodes.Count; i++)
            {
                float d = Vector3.Distance(nodes[i], position);
                if (d >= minRange && d <= maxRange) found.Add(new NodeIndex(i));
            }
            return found;
        }

        /// <summary>
        /// The hull classification is ignored, so the nearest node of any kind wins. The game's
        /// graph skips nodes that are forbidden to the hull.
        /// </summary>
        public NodeIndex FindClosestNode(Vector3 position, HullClassification hullClassification, float maxDistance = float.PositiveInfinity)
        {
            int best = -1;
            float bestDistance = maxDistance;
            for (int i = 0; i < nodes.Count; i++)
            {
                float d = Vector3.Distance(nodes[i], position);
                if (d <= bestDistance) { bestDistance = d; best = i; }
            }
            return new NodeIndex(best);
        }
    }
}

namespace On.RoR2
{
    public static class SceneDirector
    {
        public delegate global::RoR2.WeightedSelection<global::RoR2.DirectorCard> orig_GenerateInteractableCardSelection(global::RoR2.SceneDirector self);
        public delegate global::RoR2.WeightedSelection<global::RoR2.DirectorCard> hook_GenerateInteractableCardSelection(orig_GenerateInteractableCardSelection orig, global::RoR2.SceneDirector self);
        public static event hook_GenerateInteractableCardSelection GenerateInteractableCardSelection { add => StandIn.Hooks.Add<orig_GenerateInteractableCardSelection>(value); remove => StandIn.Hooks.Remove<orig_GenerateInteractableCardSelection>(value); }

        public delegate void orig_PopulateScene(global::RoR2.SceneDirector self);
        public delegate void hook_PopulateScene(orig_PopulateScene orig, global::RoR2.SceneDirector self);
        public static event hook_PopulateScene PopulateScene { add => StandIn.Hooks.Add<orig_PopulateScene>(value); remove => StandIn.Hooks.Remove<orig_PopulateScene>(value); }
    }

    public static class CombatDirector
    {
        public delegate void orig_Awake(global::RoR2.CombatDirector self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.CombatDirector self);
        public static event hook_Awake Awake { add => StandIn.Hooks.Add<orig_Awake>(value); remove => StandIn.Hooks.Remove<orig_Awake>(value); }
    }
}
