// Stand-in for the Meridian event's phase states (EntityStates.MeridianEvent), the lightning storm's
// state (EntityStates.LightningStorm) and the rebirth shrine's states (EntityStates.ShrineRebirth).
// A phase begins its boss encounter after durationBeforeEnablingCombatEncounter and, once the boss
// squad is gone and endStateDelayTimer has run out, hands over to the next phase.
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;

namespace EntityStates.MeridianEvent
{
    public class FSBFPhaseBaseState : EntityState
    {
        /// <summary>A point in the world's fixed time.</summary>
        public struct TimeStamp
        {
            public float time;
            public bool hasPassed => Time.fixedTime >= time;
        }

        public static bool readyToSpawnNextBossBody = true;
        public static float endStateDelayTimer;
        public static float endStateDelay = 2f;
        public static float healthBarShowDelay = 1f;
        public MeridianEventTriggerInteraction meridianEventTriggerInteraction;
        public BossGroup phaseBossGroup;
        public ScriptedCombatEncounter phaseScriptedCombatEncounter;
        public TimeStamp healthBarShowTime;
        public float durationBeforeEnablingCombatEncounter = 2f;
        public bool hasSpawned;
        public bool spawnedNextState;
        public EntityState nextState;

        public override void OnEnter()
        {
            base.OnEnter();
            meridianEventTriggerInteraction = MeridianEventTriggerInteraction.instance;
            healthBarShowTime = new TimeStamp { time = Time.fixedTime + durationBeforeEnablingCombatEncounter + healthBarShowDelay };
            endStateDelayTimer = endStateDelay;
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.MeridianEvent.FSBFPhaseBaseState.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            if (phaseBossGroup) phaseBossGroup.shouldDisplayHealthBarOnHud = healthBarShowTime.hasPassed;
            if (!hasSpawned && readyToSpawnNextBossBody && fixedAge > durationBeforeEnablingCombatEncounter)
            {
                BeginEncounter();
            }
            else if (hasSpawned && !spawnedNextState && phaseScriptedCombatEncounter && phaseScriptedCombatEncounter.combatSquad.memberCount == 0)
            {
                endStateDelayTimer -= GetDeltaTime();
                if (endStateDelayTimer < 0f)
                {
                    spawnedNextState = true;
                    outer.SetNextState(nextState);
                }
            }
            if (fixedAge > durationBeforeEnablingCombatEncounter) ApplyDebuffToMinions();
        }

        /// <summary>Starts the phase's boss encounter.</summary>
        public void BeginEncounter()
        {
            hasSpawned = true;
            if (phaseScriptedCombatEncounter) phaseScriptedCombatEncounter.BeginEncounter();
        }

        /// <summary>The phase's minions carry no debuff in the stand-in; only the boss squad is tracked.</summary>
        public void ApplyDebuffToMinions() { }

        public virtual void OnBossGroupDefeated(BossGroup bossGroup) => StandIn.Hooks.Chain<On.EntityStates.MeridianEvent.FSBFPhaseBaseState.orig_OnBossGroupDefeated>()(this, bossGroup);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnBossGroupDefeated(BossGroup bossGroup)
        {
            if (bossGroup == phaseBossGroup) endStateDelayTimer = endStateDelay;
        }
    }

    public class Phase1 : FSBFPhaseBaseState
    {
        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.MeridianEvent.Phase1.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            nextState = new Phase2();
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.MeridianEvent.Phase1.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate() { base.FixedUpdate(); }
    }

    public class Phase2 : FSBFPhaseBaseState
    {
        public float durationBeforeRingsSpawn = 2f;
        public bool ringsSpawned;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.MeridianEvent.Phase2.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            nextState = new Phase3();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= durationBeforeRingsSpawn) ringsSpawned = true;
        }
    }

    public class Phase3 : FSBFPhaseBaseState
    {
        public float durationBeforeRingsSpawn = 2f;
        public bool ringsSpawned;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.MeridianEvent.Phase3.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            nextState = new Idle();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= durationBeforeRingsSpawn) ringsSpawned = true;
        }

        public override void OnBossGroupDefeated(BossGroup bossGroup) => StandIn.Hooks.Chain<On.EntityStates.MeridianEvent.Phase3.orig_OnBossGroupDefeated>()(this, bossGroup);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnBossGroupDefeated(BossGroup bossGroup) { base.OnBossGroupDefeated(bossGroup); }
    }
}

namespace EntityStates.LightningStorm
{
    /// <summary>The storm over the stage; it targets the players whose controllers it validates.</summary>
    public class LightningStormState : EntityState
    {
        /// <summary>A player counts as a target while its master has a living body.</summary>
        public bool ValidatePlayerCharacterMasterController(PlayerCharacterMasterController survivorController) => StandIn.Hooks.Chain<On.EntityStates.LightningStorm.LightningStormState.orig_ValidatePlayerCharacterMasterController>()(this, survivorController);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool orig_ValidatePlayerCharacterMasterController(PlayerCharacterMasterController survivorController)
        {
            if (!survivorController || !survivorController.master) return false;
            CharacterBody body = survivorController.master.GetBody();
            return body && body.healthComponent && body.healthComponent.alive;
        }
    }
}

namespace EntityStates.ShrineRebirth
{
    /// <summary>The base of the rebirth shrine's states, on the shrine's object.</summary>
    public class ShrineRebirthEntityStates : EntityState
    {
        public static GameObject portalPrefab;
        public ShrineRebirthController _shrineController;
        public GameObject spawnedPortal;

        public override void OnEnter()
        {
            base.OnEnter();
            _shrineController = gameObject ? gameObject.GetComponent<ShrineRebirthController>() : null;
        }

        /// <summary>Opens the portal at the shrine's portal position.</summary>
        public void SpawnACPortal() => StandIn.Hooks.Chain<On.EntityStates.ShrineRebirth.ShrineRebirthEntityStates.orig_SpawnACPortal>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_SpawnACPortal()
        {
            Transform at = _shrineController && _shrineController.acPortalPosition ? _shrineController.acPortalPosition : transform;
            spawnedPortal = portalPrefab ? Object.Instantiate(portalPrefab, at.position, at.rotation) : new GameObject("ACPortal");
            spawnedPortal.transform.position = at.position;
            spawnedPortal.transform.rotation = at.rotation;
        }
    }

    /// <summary>Waits out its timer, then opens the portal.</summary>
    public class RebirthOrPortalChoice : ShrineRebirthEntityStates
    {
        public static float baseDuration = 5f;
        public float timer;
        public bool portalOpened;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.ShrineRebirth.RebirthOrPortalChoice.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            timer = baseDuration;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (portalOpened) return;
            timer -= GetDeltaTime();
            if (timer <= 0f)
            {
                portalOpened = true;
                SpawnACPortal();
            }
        }
    }
}

namespace On.EntityStates.MeridianEvent
{
    public static class FSBFPhaseBaseState
    {
        public delegate void orig_FixedUpdate(global::EntityStates.MeridianEvent.FSBFPhaseBaseState self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.MeridianEvent.FSBFPhaseBaseState self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
        public delegate void orig_OnBossGroupDefeated(global::EntityStates.MeridianEvent.FSBFPhaseBaseState self, global::RoR2.BossGroup bossGroup);
        public delegate void hook_OnBossGroupDefeated(orig_OnBossGroupDefeated orig, global::EntityStates.MeridianEvent.FSBFPhaseBaseState self, global::RoR2.BossGroup bossGroup);
        public static event hook_OnBossGroupDefeated OnBossGroupDefeated { add => StandIn.Hooks.Add<orig_OnBossGroupDefeated>(value); remove => StandIn.Hooks.Remove<orig_OnBossGroupDefeated>(value); }
    }

    public static class Phase1
    {
        public delegate void orig_OnEnter(global::EntityStates.MeridianEvent.Phase1 self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.MeridianEvent.Phase1 self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.MeridianEvent.Phase1 self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.MeridianEvent.Phase1 self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
    }

    public static class Phase2
    {
        public delegate void orig_OnEnter(global::EntityStates.MeridianEvent.Phase2 self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.MeridianEvent.Phase2 self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class Phase3
    {
        public delegate void orig_OnEnter(global::EntityStates.MeridianEvent.Phase3 self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.MeridianEvent.Phase3 self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_OnBossGroupDefeated(global::EntityStates.MeridianEvent.Phase3 self, global::RoR2.BossGroup bossGroup);
        public delegate void hook_OnBossGroupDefeated(orig_OnBossGroupDefeated orig, global::EntityStates.MeridianEvent.Phase3 self, global::RoR2.BossGroup bossGroup);
        public static event hook_OnBossGroupDefeated OnBossGroupDefeated { add => StandIn.Hooks.Add<orig_OnBossGroupDefeated>(value); remove => StandIn.Hooks.Remove<orig_OnBossGroupDefeated>(value); }
    }
}

namespace On.EntityStates.LightningStorm
{
    public static class LightningStormState
    {
        public delegate bool orig_ValidatePlayerCharacterMasterController(global::EntityStates.LightningStorm.LightningStormState self, global::RoR2.PlayerCharacterMasterController survivorController);
        public delegate bool hook_ValidatePlayerCharacterMasterController(orig_ValidatePlayerCharacterMasterController orig, global::EntityStates.LightningStorm.LightningStormState self, global::RoR2.PlayerCharacterMasterController survivorController);
        public static event hook_ValidatePlayerCharacterMasterController ValidatePlayerCharacterMasterController { add => StandIn.Hooks.Add<orig_ValidatePlayerCharacterMasterController>(value); remove => StandIn.Hooks.Remove<orig_ValidatePlayerCharacterMasterController>(value); }
    }
}

namespace On.EntityStates.ShrineRebirth
{
    public static class RebirthOrPortalChoice
    {
        public delegate void orig_OnEnter(global::EntityStates.ShrineRebirth.RebirthOrPortalChoice self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.ShrineRebirth.RebirthOrPortalChoice self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
    }

    public static class ShrineRebirthEntityStates
    {
        public delegate void orig_SpawnACPortal(global::EntityStates.ShrineRebirth.ShrineRebirthEntityStates self);
        public delegate void hook_SpawnACPortal(orig_SpawnACPortal orig, global::EntityStates.ShrineRebirth.ShrineRebirthEntityStates self);
        public static event hook_SpawnACPortal SpawnACPortal { add => StandIn.Hooks.Add<orig_SpawnACPortal>(value); remove => StandIn.Hooks.Remove<orig_SpawnACPortal>(value); }
    }
}
