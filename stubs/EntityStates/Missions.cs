// Stand-in for the Gilded Coast mission states (EntityStates.Missions.Goldshores), the gold beacon's
// states (EntityStates.Interactables.GoldBeacon) and the statics src/ reads from
// EntityStates.Missions.MiniGeodeTracker.Listening.
using System;
using System.Runtime.CompilerServices;
using RoR2;
using RoR2.ExpansionManagement;
using UnityEngine;

namespace EntityStates.Missions.Goldshores
{
    /// <summary>Waits for the beacons: once every beacon is lit, the boss fight follows.</summary>
    public class ActivateBeacons : EntityState
    {
        public GoldshoresMissionController missionController;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.Missions.Goldshores.ActivateBeacons.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            missionController = GetComponentOf<GoldshoresMissionController>() ?? GoldshoresMissionController.instance;
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.Missions.Goldshores.ActivateBeacons.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            if (missionController && missionController.beaconCount > 0 && missionController.beaconsActive >= missionController.beaconCount && isAuthority)
                outer.SetNextState(new GoldshoresBossfight());
        }

        T GetComponentOf<T>() where T : Component => gameObject ? gameObject.GetComponent<T>() : null;
    }

    /// <summary>
    /// The fight with the gold titan: after transitionDuration the boss spawns through the encounter;
    /// once its squad is empty the mission exits and, the first time, onOneCycleGoldTitanKill is raised.
    /// </summary>
    public class GoldshoresBossfight : EntityState
    {
        public static float transitionDuration = 3f;
        public static float exitDelay = 3f;
        static event Action onOneCycleGoldTitanKill;
        public GoldshoresMissionController missionController;
        public ScriptedCombatEncounter scriptedCombatEncounter;
        public bool hasSpawnedBoss;
        public bool bossImmunity;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            missionController = (gameObject ? gameObject.GetComponent<GoldshoresMissionController>() : null) ?? GoldshoresMissionController.instance;
            scriptedCombatEncounter = gameObject ? gameObject.GetComponent<ScriptedCombatEncounter>() : null;
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            if (UnityEngine.Networking.NetworkServer.active) ServerFixedUpdate();
        }

        public void ServerFixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_ServerFixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_ServerFixedUpdate()
        {
            if (fixedAge < transitionDuration) return;
            if (missionController) missionController.ExitTransitionIntoBossfight();
            if (!hasSpawnedBoss)
            {
                SpawnBoss();
            }
            else if (scriptedCombatEncounter && scriptedCombatEncounter.combatSquad.readOnlyMembersList.Count == 0 && fixedAge >= transitionDuration + exitDelay)
            {
                outer.SetNextState(new Exit());
                onOneCycleGoldTitanKill?.Invoke();
            }
        }

        public void SpawnBoss() => StandIn.Hooks.Chain<On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_SpawnBoss>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_SpawnBoss()
        {
            if (hasSpawnedBoss) return;
            if (scriptedCombatEncounter) scriptedCombatEncounter.BeginEncounter();
            hasSpawnedBoss = true;
            SetBossImmunity(true);
        }

        /// <summary>Whether the boss ignores damage while beacons are lit.</summary>
        public void SetBossImmunity(bool newBossImmunity) => StandIn.Hooks.Chain<On.EntityStates.Missions.Goldshores.GoldshoresBossfight.orig_SetBossImmunity>()(this, newBossImmunity);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_SetBossImmunity(bool newBossImmunity) { bossImmunity = newBossImmunity; }
    }

    /// <summary>The mission's end.</summary>
    public class Exit : EntityState { }
}

namespace EntityStates.Missions.MiniGeodeTracker
{
    public class Listening : EntityState
    {
        /// <summary>The expansion the mini-geodes belong to, which asks for its own entitlement.</summary>
        public static ExpansionDef requiredExpansion = Expansion();
        public static string bannedFalseSonBossCompleteEventFlag = "FalseSonBossComplete";

        static ExpansionDef Expansion()
        {
            ExpansionDef expansion = ScriptableObject.CreateInstance<ExpansionDef>();
            expansion.name = "DLC2";
            expansion.nameToken = "DLC2_NAME";
            expansion.requiredEntitlement = ScriptableObject.CreateInstance<RoR2.EntitlementManagement.EntitlementDef>();
            expansion.requiredEntitlement.name = "entitlementDLC2";
            return expansion;
        }
    }
}

namespace EntityStates.Interactables.GoldBeacon
{
    /// <summary>An unlit beacon: it can be bought, which lights it.</summary>
    public class NotReady : EntityState
    {
        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.Interactables.GoldBeacon.NotReady.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            PurchaseInteraction purchase = gameObject ? gameObject.GetComponent<PurchaseInteraction>() : null;
            if (purchase) purchase.SetAvailable(true);
        }
    }

    /// <summary>A lit beacon: no longer for sale.</summary>
    public class Ready : EntityState
    {
        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.Interactables.GoldBeacon.Ready.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            PurchaseInteraction purchase = gameObject ? gameObject.GetComponent<PurchaseInteraction>() : null;
            if (purchase) purchase.SetAvailable(false);
        }
    }
}

namespace On.EntityStates.Missions.Goldshores
{
    public static class ActivateBeacons
    {
        public delegate void orig_OnEnter(global::EntityStates.Missions.Goldshores.ActivateBeacons self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Missions.Goldshores.ActivateBeacons self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.Missions.Goldshores.ActivateBeacons self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.Missions.Goldshores.ActivateBeacons self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
    }

    public static class GoldshoresBossfight
    {
        public delegate void orig_OnEnter(global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
        public delegate void orig_ServerFixedUpdate(global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public delegate void hook_ServerFixedUpdate(orig_ServerFixedUpdate orig, global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public static event hook_ServerFixedUpdate ServerFixedUpdate { add => StandIn.Hooks.Add<orig_ServerFixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_ServerFixedUpdate>(value); }
        public delegate void orig_SpawnBoss(global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public delegate void hook_SpawnBoss(orig_SpawnBoss orig, global::EntityStates.Missions.Goldshores.GoldshoresBossfight self);
        public static event hook_SpawnBoss SpawnBoss { add => StandIn.Hooks.Add<orig_SpawnBoss>(value); remove => StandIn.Hooks.Remove<orig_SpawnBoss>(value); }
        public delegate void orig_SetBossImmunity(global::EntityStates.Missions.Goldshores.GoldshoresBossfight self, bool newBossImmunity);
        public delegate void hook_SetBossImmunity(orig_SetBossImmunity orig, global::EntityStates.Missions.Goldshores.GoldshoresBossfight self, bool newBossImmunity);
        public static event hook_SetBossImmunity SetBossImmunity { add => StandIn.Hooks.Add<orig_SetBossImmunity>(value); remove => StandIn.Hooks.Remove<orig_SetBossImmunity>(value); }
    }
}

namespace On.EntityStates.Interactables.GoldBeacon
{
    public static class NotReady
    {
        public delegate void orig_OnEnter(global::EntityStates.Interactables.GoldBeacon.NotReady self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Interactables.GoldBeacon.NotReady self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class Ready
    {
        public delegate void orig_OnEnter(global::EntityStates.Interactables.GoldBeacon.Ready self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Interactables.GoldBeacon.Ready self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }
}
