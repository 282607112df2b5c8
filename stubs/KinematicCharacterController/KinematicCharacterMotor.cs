// Stand-in for KinematicCharacterController's motor: position and velocity held, and the layers the
// character collides with rebuilt from the physics layer collision matrix. No collision is solved.
using UnityEngine;

namespace KinematicCharacterController
{
    public struct CharacterGroundingReport
    {
        public bool FoundAnyGround, IsStableOnGround;
        public Vector3 GroundNormal, GroundPoint;
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public CapsuleCollider Capsule;
        public LayerMask CollidableLayers = -1;
        public Vector3 BaseVelocity;
        public CharacterGroundingReport GroundingStatus;
        public bool MustUnground;
        public Vector3 CharacterUp => transform.up;
        public Vector3 CharacterForward => transform.forward;
        public Vector3 TransientPosition => transform.position;
        public Quaternion TransientRotation => transform.rotation;
        public Vector3 Velocity => BaseVelocity;

        /// <summary>Every layer that this object's layer is not set to ignore.</summary>
        public void RebuildCollidableLayers()
        {
            int mask = 0;
            for (int i = 0; i < 32; i++) if (!Physics.GetIgnoreLayerCollision(gameObject.layer, i)) mask |= 1 << i;
            CollidableLayers = mask;
        }
        public void SetPosition(Vector3 position, bool bypassInterpolation = true) => transform.position = position;
        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true) => transform.rotation = rotation;
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true) { transform.position = position; transform.rotation = rotation; }
        public void MoveCharacter(Vector3 toPosition) => transform.position = toPosition;
        public void ForceUnground(float time = 0.1f) { MustUnground = true; GroundingStatus = default; }
    }
}
