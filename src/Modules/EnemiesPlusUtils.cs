using System.Collections.Generic;
using System.Reflection;
using RoR2.CharacterAI;
using UnityEngine;

namespace StormboundFalseSon.Modules
{
    public static class EnemiesPlusUtils
    {
        /// <summary>
        /// Moves driver to position desiredIndex among the master's drivers. A component can only be
        /// added last, so every other driver from that position on is added again after it with its
        /// settings copied, and the old one removed.
        /// </summary>
        public static void ReorderSkillDrivers(GameObject masterPrefab, AISkillDriver driver, int desiredIndex)
        {
            AISkillDriver[] drivers = masterPrefab.GetComponents<AISkillDriver>();
            Dictionary<AISkillDriver, AISkillDriver> copies = new Dictionary<AISkillDriver, AISkillDriver>();
            for (int i = desiredIndex; i < drivers.Length; i++)
            {
                if (drivers[i] == driver) continue;
                AISkillDriver copy = masterPrefab.AddComponent<AISkillDriver>();
                foreach (FieldInfo field in typeof(AISkillDriver).GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(copy, field.GetValue(drivers[i]));
                }
                copies[drivers[i]] = copy;
                Object.DestroyImmediate(drivers[i]);
            }
            // Overrides that pointed at a removed driver point at its copy.
            foreach (AISkillDriver other in masterPrefab.GetComponents<AISkillDriver>())
            {
                if ((object)other.nextHighPriorityOverride != null && copies.TryGetValue(other.nextHighPriorityOverride, out AISkillDriver copy))
                {
                    other.nextHighPriorityOverride = copy;
                }
            }
        }
    }
}
