/*
 * A position and an Euler rotation paired as one spawn point.
 */
using UnityEngine;

namespace StormboundFalseSon.Changes
{
    public struct SpawnLocation
    {
        public Vector3 pos;
        public Vector3 rot;

        public SpawnLocation(Vector3 pos, Vector3 rot)
        {
            this.pos = pos;
            this.rot = rot;
        }

    }
}
