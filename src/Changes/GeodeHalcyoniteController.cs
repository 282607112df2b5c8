/*
 * Keeps one geode's networked state and its tether effect in step between server and clients. Four
 * values are replicated, each with its own dirty bit: geode 1, regenerating 2, geodeActive 4 and
 * num 8. The Network* property setters mark these bits, and OnSerialize and OnDeserialize read
 * them back in the same order. Whenever num is applied, on the server or on a client, OnNumChanged
 * registers this object in the matching GeodeChanges slot. The tether methods point the gold
 * siphon tether effect at one target or clear it.
 */
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.Stats;
using RoR2;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using RoR2BepInExPack;
using RoR2BepInExPack.GameAssetPathsBetter;

namespace StormboundFalseSon.Changes
{
    public class GeodeHalcyoniteController : NetworkBehaviour
    {
        public void Start()
        {
            // Points the replicated geode reference at this controller's own object; the setter
            // marks bit 1 so clients receive it.
            Networkgeode = base.gameObject;
        }

        [SyncVar]
        public bool regenerating = false;

        [SyncVar]
        public bool geodeActive = true;

        [SyncVar]
        public GameObject geode;

        private NetworkInstanceId geodeNetId;

        public GameObject Networkgeode
        {
            get
            {
                return this.geode;
            }
            [param: In]
            set
            {
                // Stores the object and its network id together and marks bit 1 dirty when the
                // value changes.
                base.SetSyncVarGameObject(value, ref this.geode, 1U, ref this.geodeNetId);
            }
        }

        public bool Networkregenerating
        {
            get
            {
                return this.regenerating;
            }
            [param: In]
            set
            {
                base.SetSyncVar<bool>(value, ref this.regenerating, 2U);
            }
        }

        public bool NetworkgeodeActive
        {
            get
            {
                return this.geodeActive;
            }
            [param: In]
            set
            {
                base.SetSyncVar<bool>(value, ref this.geodeActive, 4U);
            }
        }

        [SyncVar(hook = nameof(OnNumChanged))]
        public int num;

        public int Networknum
        {
            get
            {
                return this.num;
            }
            [param: In]
            set
            {
                // On a host, server and local client share this object, so no network update will
                // run the hook; it is run here instead. The guard stops the re-entry: OnNumChanged
                // calls this setter again, which then goes straight to SetSyncVar.
                if (NetworkServer.localClientActive && !base.syncVarHookGuard)
                {
                    base.syncVarHookGuard = true;
                    this.OnNumChanged(value);
                    base.syncVarHookGuard = false;
                }
                base.SetSyncVar<int>(value, ref this.num, 8U);
            }
        }

        public void AddTetherOrigin()
        {
            TetherVfxOrigin tetherVfxOrigin = base.gameObject.AddComponent<TetherVfxOrigin>();
            tetherVfxOrigin.tetherPrefab = this.tether;
        }

        /// <summary>
        /// Loaded synchronously when the component is created, so the prefab is ready before
        /// AddTetherOrigin or OnStartClient hands it to a TetherVfxOrigin.
        /// </summary>
        public GameObject tether = Addressables.LoadAssetAsync<GameObject>(RoR2_DLC2.GoldSiphonTetherVFX_prefab).WaitForCompletion();

        /// <summary>
        /// Replaces whatever the origin was tethered to with this single target; does nothing if no
        /// TetherVfxOrigin is attached.
        /// </summary>
        public void TetherToTarget(Transform target)
        {
            TetherVfxOrigin tetherVfxOrigin = base.gameObject.GetComponent<TetherVfxOrigin>();
            if (tetherVfxOrigin != null)
            {
                List<Transform> list = new List<Transform>();
                list.Add(target);
                tetherVfxOrigin.SetTetheredTransforms(list);
            }
        }

        /// <summary>
        /// Clears the tether by passing an empty list rather than removing the TetherVfxOrigin, so
        /// a later TetherToTarget can reuse it.
        /// </summary>
        public void Untether()
        {
            List<Transform> list = new List<Transform>();
            TetherVfxOrigin tetherVfxOrigin = base.gameObject.GetComponent<TetherVfxOrigin>();
            if (tetherVfxOrigin != null)
            {
                tetherVfxOrigin.SetTetheredTransforms(list);
            }
        }

        public void OnDestroy()
        {
            this.Untether();
        }

        [Server]
        public void UpdateNum(int newValue)
        {
            // On a client this logs a warning and changes nothing; only the server may set the
            // slot number this way.
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void StormboundFalseSon.Changes.GeodeHalcyoniteController::UpdateNum(System.Int32)' called on client");
                return;
            }
            this.OnNumChanged(newValue);
        }

        /// <summary>
        /// Stores the value through Networknum, then registers this object in the GeodeChanges slot
        /// matching num. Only 1, 2 and 3 are registered; other numbers leave the registry
        /// untouched. Example: a value of 2 sets num to 2 and GeodeChanges.geode2 to this object.
        /// </summary>
        private void OnNumChanged(int newValue)
        {
            this.Networknum = newValue;
            if (num == 1)
            {
                GeodeChanges.geode1 = base.gameObject;
            }
            if (num == 2)
            {
                GeodeChanges.geode2 = base.gameObject;
            }
            if (num == 3)
            {
                GeodeChanges.geode3 = base.gameObject;
            }
        }

        public override void OnStartClient()
        {
            base.OnStartClient();
            // Re-applies the slot number from the initial state, because OnDeserialize assigns num
            // directly there without registering the object.
            OnNumChanged(num);

            TetherVfxOrigin tetherVfxOrigin = base.gameObject.GetComponent<TetherVfxOrigin>();
            if (tetherVfxOrigin == null)
            {
                tetherVfxOrigin = base.gameObject.AddComponent<TetherVfxOrigin>();
                tetherVfxOrigin.tetherPrefab = tether;
            }
        }

        private void UNetVersion()
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // Full send: all four values are written with no mask, in the order OnDeserialize
            // reads them when initialState is true.
            if (forceAll)
            {
                writer.Write(this.geode);
                writer.Write(this.regenerating);
                writer.Write(this.geodeActive);
                writer.WritePackedUInt32((uint)this.num);
                return true;
            }

            // Incremental send: the mask is written once, just before the first dirty value.
            // Example: with dirtyBits 10 (bits 2 and 8) the stream holds the packed 10, the
            // regenerating flag, then num. If nothing is dirty, a mask of 0 is still written and
            // false is returned.
            bool wroteBits = false;
            uint dirtyBits = base.syncVarDirtyBits;

            if ((dirtyBits & 1U) != 0U)
            {
                if (!wroteBits)
                {
                    writer.WritePackedUInt32(dirtyBits);
                    wroteBits = true;
                }
                writer.Write(this.geode);
            }
            if ((dirtyBits & 2U) != 0U)
            {
                if (!wroteBits)
                {
                    writer.WritePackedUInt32(dirtyBits);
                    wroteBits = true;
                }
                writer.Write(this.regenerating);
            }
            if ((dirtyBits & 4U) != 0U)
            {
                if (!wroteBits)
                {
                    writer.WritePackedUInt32(dirtyBits);
                    wroteBits = true;
                }
                writer.Write(this.geodeActive);
            }
            if ((dirtyBits & 8U) != 0U)
            {
                if (!wroteBits)
                {
                    writer.WritePackedUInt32(dirtyBits);
                    wroteBits = true;
                }
                writer.WritePackedUInt32((uint)this.num);
            }

            if (!wroteBits)
            {
                writer.WritePackedUInt32(dirtyBits);
            }
            return wroteBits;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (initialState)
            {
                // Only the id is kept here because the referenced object may not exist locally
                // yet; PreStartClient resolves it.
                this.geodeNetId = reader.ReadNetworkId();
                this.regenerating = reader.ReadBoolean();
                this.geodeActive = reader.ReadBoolean();
                this.num = (int)reader.ReadPackedUInt32();
                return;
            }

            int dirtyBits = (int)reader.ReadPackedUInt32();
            if ((dirtyBits & 1) != 0)
            {
                this.geode = reader.ReadGameObject();
            }
            if ((dirtyBits & 2) != 0)
            {
                this.regenerating = reader.ReadBoolean();
            }
            if ((dirtyBits & 4) != 0)
            {
                this.geodeActive = reader.ReadBoolean();
            }
            if ((dirtyBits & 8) != 0)
            {
                // The new slot number goes through OnNumChanged so the client-side GeodeChanges
                // slot follows it.
                this.OnNumChanged((int)reader.ReadPackedUInt32());
            }
        }

        public override void PreStartClient()
        {
            if (!this.geodeNetId.IsEmpty())
            {
                this.Networkgeode = ClientScene.FindLocalObject(this.geodeNetId);
            }
        }
    }
}
