/*
 * Builds BuffDef scriptable objects from caller-supplied settings and collects each one in a
 * static list, so the list holds every buff made through AddNewBuff.
 */
using System.Collections.Generic;
using UnityEngine;
using RoR2;

namespace StormboundFalseSon.Modules
{
    public static class Buffs
    {
        // add buffdef to buffDef list
        internal static BuffDef AddNewBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff, bool isCooldown, bool isHidden, bool ignoreNectar)
        {
            var buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            // Buffs created here are never linked to an elite.
            buffDef.eliteDef = null;
            buffDef.iconSprite = buffIcon;
            buffDef.isCooldown = isCooldown;
            buffDef.isHidden = isHidden;
            buffDef.ignoreGrowthNectar = ignoreNectar;
            buffDefs.Add(buffDef);
            return buffDef;
        }

        /// <summary>
        /// Filled only by AddNewBuff; calling it twice with the same name adds two separate
        /// entries.
        /// </summary>
        internal static List<BuffDef> buffDefs = new List<BuffDef>();
    }
}
