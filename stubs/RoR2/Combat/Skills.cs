// Stand-in for the game's skills (SkillDef, SkillCatalog, GenericSkill with stock, max stock and a recharge
// that ticks, SkillLocator, SkillSlot), its AI (BaseAI, AISkillDriver) and the post-processing screen damage
// calculators that src/ sets on health components.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName = "";
        public string skillNameToken = "";
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool beginSkillCooldownOnSkillEnd;
        public bool fullRestockOnAssign = true;
    }

    public static class SkillCatalog
    {
        /// <summary>The game's own skill defs (the boss's, by name and default cooldown) until content is indexed.</summary>
        public static SkillDef[] _allSkillDefs = new[]
        {
            GameSkill("FissureSlamWindup", 8f), GameSkill("CorruptedPaths", 4f), GameSkill("CorruptedPaths", 20f),
            GameSkill("TaintedOffering", 6f), GameSkill("Laser", 35f), GameSkill("LunarGazePlus", 35f), GameSkill("PrimeDevastator", 45f),
        };
        public static IEnumerable<SkillDef> allSkillDefs => _allSkillDefs;

        /// <summary>Lists the given skill defs (the content area's ContentManager calls this).</summary>
        public static void SetSkillDefs(SkillDef[] newSkillDefs) => _allSkillDefs = (newSkillDefs ?? Array.Empty<SkillDef>()).Where(d => d != null).ToArray();

        static SkillDef GameSkill(string skillName, float baseRechargeInterval)
        {
            SkillDef def = ScriptableObject.CreateInstance<SkillDef>();
            def.skillName = skillName;
            def.baseRechargeInterval = baseRechargeInterval;
            return def;
        }
    }
}

namespace RoR2
{
    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    /// <summary>One skill slot: stocks up to maxStock, recharging rechargeStock every recharge interval while below.</summary>
    public class GenericSkill : MonoBehaviour
    {
        public string skillName = "";
        public SkillDef skillDef;
        public SkillDef baseSkill;
        public int stock;
        public float rechargeStopwatch;
        public float cooldownScale = 1f;
        public float flatCooldownReduction;
        public int bonusStockFromBody;
        int maxStockOverride = -1;
        bool stockFilled;

        public int maxStock => maxStockOverride >= 0 ? maxStockOverride : (skillDef ? skillDef.baseMaxStock : 1) + bonusStockFromBody;
        public float baseRechargeInterval => skillDef ? skillDef.baseRechargeInterval : 0f;
        public int rechargeStock => skillDef ? skillDef.rechargeStock : 1;
        public float finalRechargeInterval => CalculateFinalRechargeInterval();
        public float cooldownRemaining => stock >= maxStock ? 0f : finalRechargeInterval - rechargeStopwatch;
        public bool IsReady() => stock >= (skillDef ? skillDef.requiredStock : 1);

        void Awake()
        {
            if (!skillDef) skillDef = baseSkill;
        }

        void Start()
        {
            if (!stockFilled) { stock = maxStock; stockFilled = true; }
        }

        /// <summary>
        /// Only the 0.5 s floor is applied here. The game also caps the result at
        /// baseRechargeInterval. So a skill with a 0.2 s base interval recharges every 0.5 s in
        /// this stub but every 0.2 s in the game.
        /// </summary>
        public float CalculateFinalRechargeInterval() => Mathf.Max(0.5f, baseRechargeInterval * cooldownScale - flatCooldownReduction);

        public void SetBaseSkill(SkillDef newSkillDef)
        {
            baseSkill = newSkillDef;
            skillDef = newSkillDef;
            stock = maxStock;
            stockFilled = true;
            rechargeStopwatch = 0f;
        }

        /// <summary>Replaces the max stock (clamping the current stock to it).</summary>
        public void OverrideMaxStock(int newMaxStock)
        {
            maxStockOverride = newMaxStock;
            stockFilled = true;
            if (stock > maxStock) stock = maxStock;
        }

        public void ResetMaxStockOverride() => maxStockOverride = -1;
        public void RemoveAllStocks() { stock = 0; stockFilled = true; rechargeStopwatch = 0f; }
        public void AddOneStock() { stock = Mathf.Min(stock + 1, maxStock); }
        public void Reset() { stock = maxStock; rechargeStopwatch = 0f; }

        public bool ExecuteIfReady()
        {
            if (!enabled || !IsReady()) return false;
            // Only stock is taken here. The game's ExecuteIfReady also starts the skill's
            // activation state on its state machine, which this stub never does.
            stock -= skillDef ? skillDef.stockToConsume : 1;
            return true;
        }

        void FixedUpdate()
        {
            // beginSkillCooldownOnSkillEnd is never read, so the recharge ticks even while the
            // skill is running. The game holds the recharge for such skills until the skill's
            // state ends.
            if (stock >= maxStock) { rechargeStopwatch = 0f; return; }
            rechargeStopwatch += Time.fixedDeltaTime;
            float interval = CalculateFinalRechargeInterval();
            if (rechargeStopwatch >= interval)
            {
                rechargeStopwatch -= interval;
                stock = Mathf.Min(stock + rechargeStock, maxStock);
            }
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;

        public GenericSkill GetSkill(SkillSlot skillSlot)
        {
            switch (skillSlot)
            {
                case SkillSlot.Primary: return primary;
                case SkillSlot.Secondary: return secondary;
                case SkillSlot.Utility: return utility;
                case SkillSlot.Special: return special;
                default: return null;
            }
        }
        public GenericSkill FindSkill(string skillName) => GetComponents<GenericSkill>().FirstOrDefault(s => s.skillName == skillName);
    }
}

namespace RoR2.CharacterAI
{
    public class BaseAI : MonoBehaviour
    {
        /// <summary>Who the AI is after.</summary>
        public class Target
        {
            public GameObject gameObject;
            public CharacterBody characterBody => gameObject ? gameObject.GetComponent<CharacterBody>() : null;
            public HealthComponent healthComponent => gameObject ? gameObject.GetComponent<HealthComponent>() : null;
            public Target(BaseAI owner) { }
            public Target() { }
        }

        public Target currentEnemy = new Target();
        public Target customTarget = new Target();
        public float aimVectorMaxSpeed = 360f;
        public float aimVectorDampTime = 0.1f;
        public bool fullVision;
        public AISkillDriver[] skillDrivers => GetComponents<AISkillDriver>();

        void Awake()
        {
            currentEnemy = new Target();
            customTarget = new Target();
        }
    }

    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType { CurrentEnemy, NearestFriendlyInSkillRange, CurrentLeader, Custom }
        public enum AimType { None, AtMoveTarget, AtCurrentEnemy, AtCurrentLeader, MoveDirection }
        public enum MovementType { Stop, ChaseMoveTarget, StrafeMovetarget, FleeMoveTarget }
        public enum ButtonPressType { Hold, Abstain, TapContinuous }

        public string customName = "";
        public SkillSlot skillSlot = SkillSlot.None;
        public SkillDef requiredSkill;
        public bool requireSkillReady;
        public bool requireEquipmentReady;
        public float minUserHealthFraction = float.NegativeInfinity;
        public float maxUserHealthFraction = float.PositiveInfinity;
        public float minTargetHealthFraction = float.NegativeInfinity;
        public float maxTargetHealthFraction = float.PositiveInfinity;
        public float minDistance;
        public float maxDistance = float.PositiveInfinity;
        public bool selectionRequiresTargetLoS;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresAimTarget;
        public bool selectionRequiresTargetNonFlier;
        public int maxTimesSelected = -1;
        public TargetType moveTargetType;
        public bool activationRequiresTargetLoS;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresAimConfirmation;
        public MovementType movementType;
        public float moveInputScale = 1f;
        public AimType aimType;
        public bool ignoreNodeGraph;
        public bool shouldSprint;
        public bool shouldFireEquipment;
        public ButtonPressType buttonPressType;
        public float driverUpdateTimerOverride = -1f;
        public bool resetCurrentEnemyOnNextDriverSelection;
        public bool noRepeat;
        public AISkillDriver nextHighPriorityOverride;
        public float aimVectorMaxSpeedOverride = -1f;
        public int timesSelected;
    }
}

namespace RoR2.PostProcessing
{
    /// <summary>What a health component shows on screen as damage; src/ sets one while skills are disabled.</summary>
    public abstract class ScreenDamageCalculator
    {
        public bool ended;
        public virtual void End() => ended = true;
    }

    public class ScreenDamageCalculatorDisabledSkills : ScreenDamageCalculator
    {
        public int endCount;
        public override void End()
        {
            endCount++;
            base.End();
        }
    }
}
