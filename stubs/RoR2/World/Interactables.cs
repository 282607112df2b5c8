// Stand-in for the game's interactables: Interactor/IInteractable, PurchaseInteraction (cost, availability,
// onPurchase), the inspect/ping/highlight/locator components interactable prefabs carry, GeodeController,
// HalcyoniteShrineInteractable, PortalSpawner and MoneyPickup.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

namespace RoR2
{
    public enum Interactability { Disabled, ConditionsNotMet, Available }

    public enum CostTypeIndex { None, Money, PercentHealth, LunarCoin, WhiteItem, GreenItem, RedItem, Equipment, VolatileBattery, LunarItemOrEquipment, BossItem, ArtifactShellKillerItem, TreasureCacheItem, TreasureCacheVoidItem, VoidCoin, SoulCost, Count }

    public interface IInteractable
    {
        string GetContextString(Interactor activator);
        Interactability GetInteractability(Interactor activator);
        void OnInteractionBegin(Interactor activator);
    }

    /// <summary>Whatever can interact (a player body): AttemptInteraction starts an available interactable.</summary>
    public class Interactor : MonoBehaviour
    {
        public float maxInteractionDistance = 1f;

        public void AttemptInteraction(GameObject interactableObject)
        {
            if (!interactableObject) return;
            IInteractable interactable = interactableObject.GetComponent<IInteractable>();
            if (interactable != null && interactable.GetInteractability(this) == Interactability.Available)
                interactable.OnInteractionBegin(this);
        }
    }

    public class PurchaseEvent : UnityEvent<Interactor> { }

    /// <summary>A purchasable interactable: while available, an interaction raises onPurchase.</summary>
    public class PurchaseInteraction : MonoBehaviour, IInteractable
    {
        public string displayNameToken;
        public string contextToken;
        public CostTypeIndex costType;
        public bool available = true;
        public int cost;
        public bool automaticallyScaleCostWithDifficulty;
        public bool setUnavailableOnTeleporterActivated;
        public bool isShrine;
        public bool isGoldShrine;
        public PurchaseEvent onPurchase = new PurchaseEvent();

        public int Networkcost { get => cost; set => cost = value; }
        public bool Networkavailable { get => available; set => available = value; }

        void Start()
        {
            if (automaticallyScaleCostWithDifficulty && Run.instance) cost = Run.instance.GetDifficultyScaledCost(cost);
        }

        public void SetAvailable(bool newAvailable) => available = newAvailable;
        /// <summary>
        /// Gives back the raw contextToken, unlike the game's PurchaseInteraction, which returns
        /// localized text for the token with the cost appended.
        /// </summary>
        public string GetContextString(Interactor activator) => contextToken;
        /// <summary>
        /// Gives back the raw displayNameToken, where the game's version returns the localized
        /// string for that token.
        /// </summary>
        public string GetDisplayName() => displayNameToken;
        /// <summary>
        /// Only availability is checked here, so the result is never ConditionsNotMet, unlike the
        /// game, which returns ConditionsNotMet when the activator cannot afford the cost.
        /// </summary>
        public Interactability GetInteractability(Interactor activator) => available ? Interactability.Available : Interactability.Disabled;
        public void OnInteractionBegin(Interactor activator)
        {
            if (!available) return;
            // Nothing is paid in this stub: onPurchase is raised without any money, items or
            // health being taken. The game's PurchaseInteraction takes the cost from the activator
            // before it raises onPurchase.
            onPurchase.Invoke(activator);
        }
    }

    public class GenericDisplayNameProvider : MonoBehaviour
    {
        public string displayToken;
        public string GetDisplayName() => displayToken;
    }

    /// <summary>The outline drawn around an interactable (no rendering: it just holds its settings).</summary>
    public class Highlight : MonoBehaviour
    {
        public enum HighlightColor { interactive, teleporter, pickup, custom, unavailable }
        public Renderer targetRenderer;
        public float strength = 1f;
        public HighlightColor highlightColor;
        public Color CustomColor = Color.white;
        public UniquePickup pickupState;
        public bool isOn;
    }

    public struct InspectInfo
    {
        public string TitleToken;
        public string DescriptionToken;
        public Sprite Visual;
    }

    public class InspectDef : ScriptableObject
    {
        public InspectInfo Info;
    }

    public class GenericInspectInfoProvider : MonoBehaviour
    {
        public InspectDef InspectInfo;
    }

    public class EntityLocator : MonoBehaviour
    {
        public GameObject entity;
    }

    public class InteractionProcFilter : MonoBehaviour
    {
        public bool shouldAllowOnInteractionBeginProc = true;
    }

    public class PingInfoProvider : MonoBehaviour
    {
        public Sprite pingIconOverride;
    }

    public class SpecialObjectAttributes : MonoBehaviour
    {
        public bool grabbable = true;
    }

    public class GeodeSecretMissionController : MonoBehaviour
    {
        public int geodeInteractionsTracker;
    }

    /// <summary>A geode: opening it counts for its secret mission and shatters it (then it lies inert).</summary>
    public class GeodeController : MonoBehaviour, IInteractable
    {
        public GeodeSecretMissionController geodeSecretMissionController;
        public bool isSecretMissionGeode;
        public bool available = true;
        /// <summary>Whether a shattered geode comes back (GeodeInert reads it).</summary>
        public bool shouldRegenerate = true;
        public bool ShouldRegenerate => shouldRegenerate;

        public string GetContextString(Interactor activator) => "GEODE_CONTEXT";
        public Interactability GetInteractability(Interactor activator) => available ? Interactability.Available : Interactability.Disabled;

        public void OnInteractionBegin(Interactor activator) => StandIn.Hooks.Chain<On.RoR2.GeodeController.orig_OnInteractionBegin>()(this, activator);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnInteractionBegin(Interactor activator)
        {
            if (!available) return;
            available = false;
            if (geodeSecretMissionController && isSecretMissionGeode) geodeSecretMissionController.geodeInteractionsTracker++;
            EntityStateMachine machine = GetComponent<EntityStateMachine>();
            if (machine) machine.SetNextState(new EntityStates.Geode.GeodeShatter());
        }
    }

    /// <summary>The Halcyonite shrine: it holds the portal spawners it can open.</summary>
    public class HalcyoniteShrineInteractable : MonoBehaviour
    {
        public PortalSpawner[] portalSpawners;

        public void Awake() => StandIn.Hooks.Chain<On.RoR2.HalcyoniteShrineInteractable.orig_Awake>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Awake()
        {
            if (portalSpawners == null || portalSpawners.Length == 0) portalSpawners = GetComponentsInChildren<PortalSpawner>(true);
        }
    }

    /// <summary>Spawns its portal card near itself when asked, if it will spawn and enough stages are cleared.</summary>
    public class PortalSpawner : MonoBehaviour
    {
        public InteractableSpawnCard portalSpawnCard;
        public string spawnPreviewMessageToken;
        public string spawnMessageToken;
        public string previewChildName;
        public bool hasRegisteredToTeleporter;
        public bool willSpawn;
        public float minSpawnDistance;
        public float maxSpawnDistance;
        public int minStagesCleared;
        public GameObject spawnedPortal;

        public bool AttemptSpawnPortalServer()
        {
            if (!willSpawn || spawnedPortal || !portalSpawnCard || !DirectorCore.instance) return false;
            if (Run.instance && Run.instance.stageClearCount < minStagesCleared) return false;
            Xoroshiro128Plus rng = Run.instance ? new Xoroshiro128Plus(Run.instance.stageRng.nextUlong) : new Xoroshiro128Plus(0UL);
            spawnedPortal = DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(portalSpawnCard, new DirectorPlacementRule
            {
                placementMode = DirectorPlacementRule.PlacementMode.Approximate,
                spawnOnTarget = transform,
                minDistance = minSpawnDistance,
                maxDistance = maxSpawnDistance
            }, rng));
            if (spawnedPortal && !string.IsNullOrEmpty(spawnMessageToken)) Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = spawnMessageToken });
            return spawnedPortal;
        }
    }

    /// <summary>A gold pack: holds its reward (what a pick-up would give).</summary>
    public class MoneyPickup : MonoBehaviour
    {
        public int baseGoldReward;
        public bool shouldScale;
        public int goldReward => shouldScale && Run.instance ? Run.instance.GetDifficultyScaledCost(baseGoldReward) : baseGoldReward;
    }
}

namespace On.RoR2
{
    public static class GeodeController
    {
        public delegate void orig_OnInteractionBegin(global::RoR2.GeodeController self, global::RoR2.Interactor activator);
        public delegate void hook_OnInteractionBegin(orig_OnInteractionBegin orig, global::RoR2.GeodeController self, global::RoR2.Interactor activator);
        public static event hook_OnInteractionBegin OnInteractionBegin { add => StandIn.Hooks.Add<orig_OnInteractionBegin>(value); remove => StandIn.Hooks.Remove<orig_OnInteractionBegin>(value); }
    }

    public static class HalcyoniteShrineInteractable
    {
        public delegate void orig_Awake(global::RoR2.HalcyoniteShrineInteractable self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.HalcyoniteShrineInteractable self);
        public static event hook_Awake Awake { add => StandIn.Hooks.Add<orig_Awake>(value); remove => StandIn.Hooks.Remove<orig_Awake>(value); }
    }
}
