// Stand-in for EntityStates.Destructible.LunarRainDeathState: a dying lunar crystal charges for
// chargeDuration, then Explode() blasts around it and the crystal is gone.
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;

namespace EntityStates.Destructible
{
    public class LunarRainDeathState : BaseState
    {
        public static float chargeDuration = 2f;
        public static float explosionRadius = 10f;
        public static float baseDamage = 20f;
        public static float explosionProcCoefficient = 1f;
        public static float explosionForce = 1000f;
        public static bool canRejectForce = true;
        public static float vfxScale = 1f;
        public static string explosiveIndicatorSoundString = "";
        public static GameObject explosionEffectPrefab;
        public bool hasExploded;

        /// <summary>
        /// The game's class has no orig_ methods: MonoMod's generated On. hook detours OnEnter
        /// itself. Here OnEnter runs the hooks registered through StandIn.Hooks, and the unhooked
        /// body is orig_OnEnter.
        /// </summary>
        public override void OnEnter() => StandIn.Hooks.Chain<On.EntityStates.Destructible.LunarRainDeathState.orig_OnEnter>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_OnEnter()
        {
            base.OnEnter();
            Util.PlaySound(explosiveIndicatorSoundString, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!hasExploded && fixedAge >= chargeDuration)
            {
                hasExploded = true;
                Explode();
            }
        }

        public void Explode() => StandIn.Hooks.Chain<On.EntityStates.Destructible.LunarRainDeathState.orig_Explode>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Explode()
        {
            if (explosionEffectPrefab) EffectManager.SpawnEffect(explosionEffectPrefab, new EffectData { origin = transform.position, scale = explosionRadius * vfxScale }, true);
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = TeamComponent.GetObjectTeam(gameObject),
                baseDamage = baseDamage,
                baseForce = explosionForce,
                procCoefficient = explosionProcCoefficient,
                canRejectForce = canRejectForce,
                position = transform.position,
                radius = explosionRadius,
            }.Fire();
            Destroy(gameObject);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}

namespace On.EntityStates.Destructible
{
    public static class LunarRainDeathState
    {
        public delegate void orig_OnEnter(global::EntityStates.Destructible.LunarRainDeathState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Destructible.LunarRainDeathState self);
        public static event hook_OnEnter OnEnter { add => StandIn.Hooks.Add<orig_OnEnter>(value); remove => StandIn.Hooks.Remove<orig_OnEnter>(value); }
        public delegate void orig_Explode(global::EntityStates.Destructible.LunarRainDeathState self);
        public delegate void hook_Explode(orig_Explode orig, global::EntityStates.Destructible.LunarRainDeathState self);
        public static event hook_Explode Explode { add => StandIn.Hooks.Add<orig_Explode>(value); remove => StandIn.Hooks.Remove<orig_Explode>(value); }
    }
}
