// Stand-in for the geode's states (EntityStates.Geode): a shattered geode cleanses the players near it,
// lies inert until its controller lets it regenerate, and regenerates.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;

namespace EntityStates.Geode
{
    /// <summary>The geode bursts: players within cleanseRadius lose DisableAllSkills; then it lies inert.</summary>
    public class GeodeShatter : EntityState
    {
        public static float cleanseRadius = 20f;
        public static float duration = 0.5f;
        /// <summary>The bodies this shatter cleansed.</summary>
        public List<CharacterBody> cleansedBodies = new List<CharacterBody>();

        public override void OnEnter()
        {
            base.OnEnter();
            HandleCleanseNearbyPlayers();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextState(new GeodeInert());
        }

        public void HandleCleanseNearbyPlayers() => StandIn.Hooks.Chain<On.EntityStates.Geode.GeodeShatter.orig_HandleCleanseNearbyPlayers>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_HandleCleanseNearbyPlayers()
        {
            SphereSearch search = new SphereSearch();
            search.origin = transform.position;
            search.radius = cleanseRadius;
            search.mask = LayerIndex.entityPrecise.mask;
            HurtBox[] hurtBoxes = search.RefreshCandidates().GetHurtBoxes();
            for (int i = 0; i < hurtBoxes.Length; i++)
            {
                CharacterBody body = hurtBoxes[i].healthComponent.body;
                bool cleansed = false;
                bool hadDisableAllSkills = false;
                if (body.HasBuff(DLC2Content.Buffs.DisableAllSkills))
                {
                    body.RemoveBuff(DLC2Content.Buffs.DisableAllSkills);
                    hadDisableAllSkills = true;
                }
                if (hadDisableAllSkills || cleansed)
                {
                    if (!cleansedBodies.Contains(body)) cleansedBodies.Add(body);
                }
            }
        }
    }

    /// <summary>The spent geode: once its controller says it should regenerate, it does.</summary>
    public class GeodeInert : EntityState
    {
        public GeodeController geodeController;

        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.Geode.GeodeInert.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            geodeController = gameObject ? gameObject.GetComponent<GeodeController>() : null;
        }

        public override void FixedUpdate() => StandIn.Hooks.Chain<On.EntityStates.Geode.GeodeInert.orig_FixedUpdate>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_FixedUpdate()
        {
            base.FixedUpdate();
            if (geodeController && geodeController.ShouldRegenerate && isAuthority) outer.SetNextState(new GeodeRegenerate());
        }
    }

    /// <summary>The geode grows back over duration, then it is whole (the machine's main state) and can be opened again.</summary>
    public class GeodeRegenerate : EntityState
    {
        public static float duration = 2f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            GeodeController controller = gameObject ? gameObject.GetComponent<GeodeController>() : null;
            if (controller) controller.available = true;
            base.OnExit();
        }
    }
}

namespace On.EntityStates.Geode
{
    public static class GeodeShatter
    {
        public delegate void orig_HandleCleanseNearbyPlayers(global::EntityStates.Geode.GeodeShatter self);
        public delegate void hook_HandleCleanseNearbyPlayers(orig_HandleCleanseNearbyPlayers orig, global::EntityStates.Geode.GeodeShatter self);
        public static event hook_HandleCleanseNearbyPlayers HandleCleanseNearbyPlayers { add => StandIn.Hooks.Add<orig_HandleCleanseNearbyPlayers>(value); remove => StandIn.Hooks.Remove<orig_HandleCleanseNearbyPlayers>(value); }
    }

    public static class GeodeInert
    {
        public delegate void orig_OnEnter(global::EntityStates.Geode.GeodeInert self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Geode.GeodeInert self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_FixedUpdate(global::EntityStates.Geode.GeodeInert self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::EntityStates.Geode.GeodeInert self);
        public static event hook_FixedUpdate FixedUpdate { add => StandIn.Hooks.Add<orig_FixedUpdate>(value); remove => StandIn.Hooks.Remove<orig_FixedUpdate>(value); }
    }
}

namespace IL.EntityStates.Geode
{
    public static class GeodeShatter
    {
        public static event MonoMod.Cil.ILContext.Manipulator HandleCleanseNearbyPlayers { add => StandIn.ILHooks.Add<global::On.EntityStates.Geode.GeodeShatter.orig_HandleCleanseNearbyPlayers>(value); remove => StandIn.ILHooks.Remove<global::On.EntityStates.Geode.GeodeShatter.orig_HandleCleanseNearbyPlayers>(value); }
    }
}
