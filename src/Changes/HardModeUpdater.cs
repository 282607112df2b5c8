/*
 * Mirrors Main.hardMode from the server to every client through one UNet SyncVar. On the server,
 * Update checks Main.hardMode each frame and, when it differs, sends it through OnHardModeChanged;
 * that sets the synced property, which marks the dirty bit, and applies the value to Main and the
 * skill drivers. Clients receive the value in OnDeserialize and pass it to the same hook, and a
 * joining client applies its initial value in OnStartClient.
 */
using System;
using System.Runtime.InteropServices;
using RoR2;
using UnityEngine;
using R2API;
using BepInEx.Configuration;
using UnityEngine.Networking;

namespace StormboundFalseSon.Changes
{
    public class HardModeUpdater : NetworkBehaviour
    {
        [SyncVar(hook = "OnHardModeChanged")]
        public bool hardModeActive;

        public void Update()
        {
            // Only the server compares, so clients never push their own hard mode value back.
            if (NetworkServer.active)
            {
                // if the main mod hardmode value has been changed
                // but this object's syncvar hasn't caught up
                if (Main.hardMode != hardModeActive)
                {
                    // then update it
                    this.UpdateHardMode(Main.hardMode);
                }
            }
        }

        [Server]
        public void UpdateHardMode(bool newValue)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void StormboundFalseSon.Changes.HardModeUpdater::UpdateHardMode(System.Boolean)' called on client");
            }
            else
            {
                this.OnHardModeChanged(newValue);
            }
        }
        public override void OnStartClient()
        {
            base.OnStartClient();
            // Applies the value received in the initial state to Main.hardMode and the skill
            // drivers on a joining client, through the hook, which runs on any peer.
            this.OnHardModeChanged(this.hardModeActive);
        }

        private void UNetVersion()
        {
        }


        /// <summary>
        /// On a host, setting the property re-enters this hook once under syncVarHookGuard, so
        /// Main.hardMode is set and UpdateSkillDrivers runs twice for each change.
        /// </summary>
        public void OnHardModeChanged(bool hardMode)
        {
            this.NetworkhardModeActive = hardMode;
            Main.hardMode = hardMode;
            Main.UpdateSkillDrivers();
        }


        public bool NetworkhardModeActive
        {
            get
            {
                return this.hardModeActive;
            }
            [param: In]
            set
            {
                uint dirtyBit = 1U;
                bool runHook = NetworkServer.localClientActive && !base.syncVarHookGuard;
                if (runHook)
                {
                    base.syncVarHookGuard = true;
                    this.OnHardModeChanged(value);
                    base.syncVarHookGuard = false;
                }
                // SetSyncVar only sets dirty bit 1 when the value actually differs from the stored
                // field.
                base.SetSyncVar<bool>(value, ref this.hardModeActive, dirtyBit);
            }
        }

        /// <summary>
        /// A full write, as for a newly spawned object, sends just the bool; otherwise the dirty
        /// mask always goes first, and the bool follows only when bit 1 is set.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            if (forceAll)
            {
                writer.Write(this.hardModeActive);
                return true;
            }

            bool wroteChanges = false;

            if ((base.syncVarDirtyBits & 1U) != 0U)
            {
                if (!wroteChanges)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    wroteChanges = true;
                }
                writer.Write(this.hardModeActive);
            }

            if (!wroteChanges)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
            }
            // True only when the value was written, which tells UNet that this update carried a
            // change.
            return wroteChanges;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (initialState)
            {
                // The initial state only stores the field; OnStartClient then applies it.
                this.hardModeActive = reader.ReadBoolean();
                return;
            }
            int dirtyBits = (int)reader.ReadPackedUInt32();
            if ((dirtyBits & 1) != 0)
            {
                // Passing the value through the hook instead of setting the field keeps
                // Main.hardMode and the skill drivers in step on clients.
                this.OnHardModeChanged(reader.ReadBoolean());
            }
        }
    }
}
