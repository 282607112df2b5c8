// Stand-in for the components of a game character: CharacterMaster (money, inventory, its body), CharacterMotor
// (velocity, root motion and ground contact on the flat world), CharacterDirection, InputBankTest, ModelLocator,
// CharacterModel, ChildLocator, CameraTargetParams; and TeleportHelper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using KinematicCharacterController;
using UnityEngine;

namespace RoR2
{
    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public GameObject bodyInstanceObject;
        public uint money;
        public TeamIndex teamIndex = TeamIndex.None;

        public Inventory inventory => GetComponent<Inventory>();
        public CharacterBody GetBody() => bodyInstanceObject ? bodyInstanceObject.GetComponent<CharacterBody>() : null;
        public GameObject GetBodyObject() => bodyInstanceObject;
        public bool hasBody => bodyInstanceObject;

        /// <summary>Makes the body from bodyPrefab at the position, linked to this master.</summary>
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            if (!bodyPrefab) return null;
            GameObject bodyObject = Instantiate(bodyPrefab, position, rotation);
            CharacterBody body = bodyObject.GetComponent<CharacterBody>();
            if (body) body.masterObject = gameObject;
            TeamComponent team = bodyObject.GetComponent<TeamComponent>();
            if (team && teamIndex != TeamIndex.None) team.teamIndex = teamIndex;
            bodyInstanceObject = bodyObject;
            if (body) body.RecalculateStats();
            return body;
        }

        /// <summary>
        /// The bypassStatManager argument is ignored here; the game's GiveMoney also reports the
        /// gold to its stat tracking unless that flag is set.
        /// </summary>
        public void GiveMoney(uint amount, bool bypassStatManager) => StandIn.Hooks.Chain<On.RoR2.CharacterMaster.orig_GiveMoney>()(this, amount, bypassStatManager);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_GiveMoney(uint amount, bool bypassStatManager)
        {
            money += amount;
        }
    }

    /// <summary>Moves its body on the flat world (ground at y = 0): velocity with gravity, plus root motion each tick.</summary>
    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
        public Vector3 rootMotion;
        public Vector3 moveDirection;
        public float walkSpeedPenaltyCoefficient = 1f;
        public float gravityScale = 1f;
        public bool isGrounded = true;
        public bool isFlying;
        public float mass = 100f;
        public KinematicCharacterMotor Motor;

        void Awake()
        {
            if (!Motor) Motor = GetComponent<KinematicCharacterMotor>();
        }

        /// <summary>
        /// This stub moves the body on a flat plane with no collision, whereas the game's motor
        /// moves through KinematicCharacterMotor and its collisions.
        /// </summary>
        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            Vector3 position = transform.position + rootMotion;
            rootMotion = Vector3.zero;
            if (!isGrounded && !isFlying) velocity.y -= 30f * gravityScale * dt;
            position += velocity * dt;
            if (position.y <= 0f && !isFlying)
            {
                position.y = 0f;
                if (velocity.y < 0f) velocity.y = 0f;
                isGrounded = true;
            }
            else if (position.y > 0.05f) isGrounded = false;
            transform.position = position;
        }

        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            // alwaysApply and disableAirControlUntilCollision are ignored here; the game's motor
            // uses the latter to cut air control until the next collision.
            velocity += force / Mathf.Max(mass, 1f);
            if (velocity.y > 0f) isGrounded = false;
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Transform targetTransform;
        public float turnSpeed = 360f;
        public Vector3 forward { get => transform.forward; set { if (value.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(value); } }
    }

    public class InputBankTest : MonoBehaviour
    {
        Vector3 aim = Vector3.forward;
        public Vector3 aimDirection { get => aim; set => aim = value.normalized; }
        public Vector3 aimOrigin => GetComponent<CharacterBody>() ? GetComponent<CharacterBody>().aimOrigin : transform.position;
        public Vector3 moveVector;
        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
        public bool dontDetatchFromParent;
        public bool autoUpdateModelTransform = true;
    }

    public class CharacterModel : MonoBehaviour
    {
        public CharacterBody body;

        void Start() => StandIn.Hooks.Chain<On.RoR2.CharacterModel.orig_Start>()(this);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_Start()
        {
            if (!body) body = GetComponentInParent<CharacterBody>();
        }
    }

    /// <summary>Named child transforms of a model (listed pairs first, then the hierarchy by name).</summary>
    public class ChildLocator : MonoBehaviour
    {
        [Serializable]
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }
        public NameTransformPair[] transformPairs = Array.Empty<NameTransformPair>();

        public int FindChildIndex(string childName)
        {
            for (int i = 0; i < transformPairs.Length; i++) if (transformPairs[i].name == childName) return i;
            // The game's ChildLocator looks only in its serialized pairs and returns -1 for any
            // other name. This stub also searches the hierarchy by name and caches a hit by
            // appending it, so found names get indices past the original array.
            Transform found = Search(transform, childName);
            if (!found) return -1;
            transformPairs = transformPairs.Append(new NameTransformPair { name = childName, transform = found }).ToArray();
            return transformPairs.Length - 1;
        }
        public Transform FindChild(int childIndex) => childIndex >= 0 && childIndex < transformPairs.Length ? transformPairs[childIndex].transform : null;
        public Transform FindChild(string childName) => FindChild(FindChildIndex(childName));
        public GameObject FindChildGameObject(string childName) { Transform t = FindChild(childName); return t ? t.gameObject : null; }

        static Transform Search(Transform root, string childName)
        {
            foreach (Transform child in root)
            {
                if (child.name == childName) return child;
                Transform deeper = Search(child, childName);
                if (deeper) return deeper;
            }
            return null;
        }
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public enum AimType { Standard, FirstPerson, Aura, Sprinting, OverTheShoulder }

        public class AimRequest : IDisposable
        {
            public AimType aimType;
            public CameraTargetParams owner;
            public void Dispose() { if (owner) owner.aimRequests.Remove(this); }
        }

        public readonly List<AimRequest> aimRequests = new List<AimRequest>();
        public AimType currentAimType => aimRequests.Count > 0 ? aimRequests[aimRequests.Count - 1].aimType : AimType.Standard;

        public AimRequest RequestAimType(AimType aimType)
        {
            var request = new AimRequest { aimType = aimType, owner = this };
            aimRequests.Add(request);
            return request;
        }
    }

    /// <summary>Turns a model toward the aim direction; entity states switch it on and off.</summary>
    public class AimAnimator : MonoBehaviour { }

    public static class TeleportHelper
    {
        /// <summary>Moves the body (and its motor's position) to the point.</summary>
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition, bool forceOutOfVehicle)
        {
            if (!body) return;
            // forceOutOfVehicle is ignored and the transform itself is placed at the point; the
            // game's TeleportBody offsets by the body's foot position and moves the kinematic
            // motor.
            body.transform.position = targetFootPosition;
            CharacterMotor motor = body.characterMotor;
            if (motor) { motor.velocity = Vector3.zero; motor.rootMotion = Vector3.zero; }
        }
    }
}

namespace On.RoR2
{
    public static class CharacterMaster
    {
        public delegate void orig_GiveMoney(global::RoR2.CharacterMaster self, uint amount, bool bypassStatManager);
        public delegate void hook_GiveMoney(orig_GiveMoney orig, global::RoR2.CharacterMaster self, uint amount, bool bypassStatManager);
        public static event hook_GiveMoney GiveMoney { add => StandIn.Hooks.Add<orig_GiveMoney>(value); remove => StandIn.Hooks.Remove<orig_GiveMoney>(value); }
    }

    public static class CharacterModel
    {
        public delegate void orig_Start(global::RoR2.CharacterModel self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.CharacterModel self);
        public static event hook_Start Start { add => StandIn.Hooks.Add<orig_Start>(value); remove => StandIn.Hooks.Remove<orig_Start>(value); }
    }
}
