/*
 * Marks a spawned guardian body so the CharacterModel.Start hook in GeodeHalcyoniteMainController
 * enlarges it, and keeps links to that body and to the controller that spawned it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using RoR2;
using RoR2BepInExPack;
using RoR2BepInExPack.GameAssetPathsBetter;
using R2API;

namespace StormboundFalseSon.Changes
{
    public class StormboundHalcyonite : NetworkBehaviour
    {
        public void Start()
        {
        }

        public void FixedUpdate()
        {
        }

        public GeodeHalcyoniteMainController mainController;
        public CharacterBody halcBody;
        public TetherVfxOrigin tetherVfxOrigin;

        public GameObject tetherPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2.GoldSiphonTetherVFX_prefab).WaitForCompletion();

        public List<Transform> tetherList = new List<Transform>();

        private void UNetVersion()
        {
        }

        /// <summary>
        /// No state is replicated, so the links that SpawnHalcyonite sets exist only where that
        /// method ran.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return false;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }
    }
}
