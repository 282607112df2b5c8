// Stand-in for R2API's RecalculateStatsAPI: CharacterBody.RecalculateStats raises GetStatCoefficients and
// applies what the handlers put in the args.
using System;
using RoR2;

namespace R2API
{
    public static class RecalculateStatsAPI
    {
        /// <summary>
        /// Fewer fields than R2API's args, which also carry cooldown multipliers; R2API runs
        /// handlers from its own RecalculateStats hook, not a public Raise.
        /// </summary>
        public class StatHookEventArgs : EventArgs
        {
            public float baseHealthAdd;
            public float healthMultAdd;
            public float baseShieldAdd;
            public float shieldMultAdd;
            public float baseRegenAdd;
            public float regenMultAdd;
            public float baseMoveSpeedAdd;
            public float moveSpeedMultAdd;
            public float moveSpeedReductionMultAdd;
            public float moveSpeedTotalMult = 1f;
            public float jumpPowerAdd;
            public float jumpPowerMultAdd;
            public float baseDamageAdd;
            public float damageMultAdd;
            public float damageTotalMult = 1f;
            public float baseAttackSpeedAdd;
            public float attackSpeedMultAdd;
            public float attackSpeedReductionMultAdd;
            public float attackSpeedTotalMult = 1f;
            public float critAdd;
            public float critDamageMultAdd;
            public float armorAdd;
            public float armorTotalMult = 1f;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        /// <summary>Called by CharacterBody.RecalculateStats.</summary>
        public static void Raise(CharacterBody sender, StatHookEventArgs args) => GetStatCoefficients?.Invoke(sender, args);
    }
}
