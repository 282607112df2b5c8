/*
 * Collects entity state types in a static list when RegisterStates runs; each call adds the same
 * two types again.
 */
using System;
using System.Collections.Generic;
using StormboundFalseSon.Changes;
using EntityStates;

namespace StormboundFalseSon.Modules
{
	public static class States
    {
        internal static void RegisterStates()
        {
            entityStates.Add(typeof(FireGoldLaser));
            entityStates.Add(typeof(EntityStates.Geode.GeodeRegenerate));
        }

        internal static List<Type> entityStates = new List<Type>();
    }
}
