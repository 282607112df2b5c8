/*
 * Adds AI skill drivers to a character master prefab from a plain settings object. A caller fills
 * AISkillDriverData, whose defaults leave the distance and health ranges open, and passes it to
 * CreateAISkillDriver. That method adds a new AISkillDriver component, copies each setting across,
 * then has EnemiesPlusUtils.ReorderSkillDrivers place it by desiredIndex. No state is kept between
 * calls.
 */
using RoR2;
using RoR2.CharacterAI;
using R2API;
using RoR2.Skills;
using UnityEngine;

namespace StormboundFalseSon.Modules
{
    public class Skills
    {
        /// <summary>
        /// Holds the settings for one driver. masterPrefab is required, and the other fields keep
        /// their defaults unless set. The infinite bounds let any health fraction pass, and a
        /// maxDistance of positive infinity puts no limit on range.
        /// </summary>
        public class AISkillDriverData
        {
            public GameObject masterPrefab;
            public string customName;
            public SkillSlot skillSlot;
            public float minDistance = 0;
            public float maxDistance = float.PositiveInfinity;
            /// <summary>
            /// Not copied onto the driver; it is only passed to ReorderSkillDrivers after the
            /// driver is added.
            /// </summary>
            public int desiredIndex = 0;
            public float moveInputScale = 1.0f;
            public AISkillDriver.MovementType movementType;
            public AISkillDriver.AimType aimType;
            /// <summary>
            /// Written to the driver's moveTargetType.
            /// </summary>
            public AISkillDriver.TargetType targetType;
            public bool ignoreNodeGraph = false;
            /// <summary>
            /// These four fractions map to maxUserHealthFraction, minUserHealthFraction and the
            /// matching target fields.
            /// </summary>
            public float maxHealthFraction = float.PositiveInfinity;
            public float minHealthFraction = float.NegativeInfinity;
            public float maxTargetHealthFraction = float.PositiveInfinity;
            public float minTargetHealthFraction = float.NegativeInfinity;
            /// <summary>
            /// Written to the driver's requireSkillReady.
            /// </summary>
            public bool requireReady = false;
            public SkillDef requiredSkillDef = null;
            public bool activationRequiresAimTargetLoS = false;
            public bool activationRequiresAimConfirmation = false;
            public bool activationRequiresTargetLoS = false;
            public bool selectionRequiresAimTarget = false;
            public bool selectionRequiresOnGround = false;
            public bool selectionRequiresTargetLoS = false;
            public bool selectionRequiresTargetNonFlier = false;
            public int maxTimesSelected = -1;
            public float driverUpdateTimerOverride = -1f;
            public bool noRepeat = false;
            public AISkillDriver nextHighPriorityOverride = null;
            public bool shouldSprint = false;
            public float aimVectorMaxSpeedOverride = -1f;
            public AISkillDriver.ButtonPressType buttonPressType = AISkillDriver.ButtonPressType.Hold;
        }

        /// <summary>
        /// Logs an error and returns null when data or its masterPrefab is null. Otherwise each
        /// call adds a fresh component, so calling twice with the same data gives the prefab two
        /// drivers.
        /// </summary>
        public static AISkillDriver CreateAISkillDriver(AISkillDriverData data)
        {
            if (data == null || data.masterPrefab == null)
            {
                Log.Error("Could not create AISkillDriver");
                return null;
            }

            AISkillDriver driver = data.masterPrefab.AddComponent<AISkillDriver>();
            driver.customName = data.customName;
            driver.skillSlot = data.skillSlot;

            driver.minDistance = data.minDistance;
            driver.maxDistance = data.maxDistance;
            driver.moveInputScale = data.moveInputScale;
            driver.movementType = data.movementType;
            driver.aimType = data.aimType;
            driver.moveTargetType = data.targetType;

            driver.ignoreNodeGraph = data.ignoreNodeGraph;
            driver.maxUserHealthFraction = data.maxHealthFraction;
            driver.minUserHealthFraction = data.minHealthFraction;
            driver.maxTargetHealthFraction = data.maxTargetHealthFraction;
            driver.minTargetHealthFraction = data.minTargetHealthFraction;
            driver.requireSkillReady = data.requireReady;

            driver.requiredSkill = data.requiredSkillDef;
            driver.activationRequiresAimConfirmation = data.activationRequiresAimConfirmation;
            driver.activationRequiresAimTargetLoS = data.activationRequiresAimTargetLoS;
            driver.activationRequiresTargetLoS = data.activationRequiresTargetLoS;
            driver.selectionRequiresAimTarget = data.selectionRequiresAimTarget;
            driver.selectionRequiresOnGround = data.selectionRequiresOnGround;
            driver.selectionRequiresTargetLoS = data.selectionRequiresTargetLoS;
            driver.selectionRequiresTargetNonFlier = data.selectionRequiresTargetNonFlier;

            driver.maxTimesSelected = data.maxTimesSelected;
            driver.driverUpdateTimerOverride = data.driverUpdateTimerOverride;
            driver.noRepeat = data.noRepeat;
            driver.nextHighPriorityOverride = data.nextHighPriorityOverride;

            driver.shouldSprint = data.shouldSprint;
            driver.aimVectorMaxSpeedOverride = data.aimVectorMaxSpeedOverride;

            driver.buttonPressType = data.buttonPressType;

            // Ordering happens last, after every field has been copied. desiredIndex is 0 unless
            // the caller sets it.
            EnemiesPlusUtils.ReorderSkillDrivers(data.masterPrefab, driver, data.desiredIndex);

            return driver;
        }
    }
}
