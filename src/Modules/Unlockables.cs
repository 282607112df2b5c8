/*
 * Creates UnlockableDef objects and gathers them, along with any defs passed in directly, in one
 * static list.
 */
using System.Collections.Generic;
using Object = UnityEngine.Object;
using R2API;
using UnityEngine;
using RoR2;

namespace StormboundFalseSon.Modules
{
    public static class Unlockables
    {
        internal static void AddUnlockableDef(UnlockableDef unlockableDef)
        {
            unlockableDefs.Add(unlockableDef);
        }

        internal static UnlockableDef CreateAndAddUnlockableDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            var unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            // The identifier becomes the def's cached name.
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;
            // Every def made here gets sort score 200 and is hidden, whatever the caller passes.
            unlockableDef.sortScore = 200;
            unlockableDef.hidden = true;
            AddUnlockableDef(unlockableDef);
            return unlockableDef;
        }

        /// <summary>
        /// Filled by AddUnlockableDef, directly or through CreateAndAddUnlockableDef; duplicate
        /// entries are not checked.
        /// </summary>
        internal static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
    }
}
