// Stand-in for R2API's PrefabAPI: clones of prefabs that are themselves prefabs (templates, never ticked),
// empty prefabs, and the list of prefabs registered for the network.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace R2API
{
    public static class PrefabAPI
    {
        static readonly List<GameObject> networkPrefabs = new List<GameObject>();

        /// <summary>The prefabs registered for the network, in order.</summary>
        public static IReadOnlyList<GameObject> registeredNetworkPrefabs => networkPrefabs;

        /// <summary>A deep copy of g that is a prefab (a template): edits to it do not touch g.</summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet) => InstantiateClone(g, nameToSet, true);
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork)
        {
            GameObject clone = GameObject.CopyHierarchy(g, null, false);
            clone.name = nameToSet;
            if (registerNetwork) RegisterNetworkPrefab(clone);
            return clone;
        }

        /// <summary>An empty prefab with a NetworkIdentity, registered for the network.</summary>
        public static GameObject CreateEmptyPrefab(string name)
        {
            GameObject prefab = GameObject.CreateTemplate(name);
            prefab.AddComponent<NetworkIdentity>();
            RegisterNetworkPrefab(prefab);
            return prefab;
        }

        public static void RegisterNetworkPrefab(GameObject prefab)
        {
            if (prefab && !networkPrefabs.Contains(prefab)) networkPrefabs.Add(prefab);
        }
    }
}
