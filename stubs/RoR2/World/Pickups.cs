// Stand-in for the game's pickups: PickupIndex, UniquePickup, PickupDef (with its GrantContext),
// PickupCatalog (a pickup per item, made on first lookup), PickupDropletController (a droplet that
// lands as a GenericPickupController) and GenericPickupController (grants through ItemDef.AttemptGrant).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public struct PickupIndex : IEquatable<PickupIndex>
    {
        public readonly int value;
        public static readonly PickupIndex none = new PickupIndex(-1);
        public PickupIndex(int value) { this.value = value; }
        public bool isValid => value >= 0;
        public bool Equals(PickupIndex other) => value == other.value;
        public override bool Equals(object obj) => obj is PickupIndex p && Equals(p);
        public override int GetHashCode() => value;
        public static bool operator ==(PickupIndex a, PickupIndex b) => a.value == b.value;
        public static bool operator !=(PickupIndex a, PickupIndex b) => a.value != b.value;
        public override string ToString() => "PickupIndex(" + value + ")";
    }

    public struct UniquePickup
    {
        public PickupIndex pickupIndex;
        public float decayValue;
        public static readonly UniquePickup none = new UniquePickup(PickupIndex.none);
        public UniquePickup(PickupIndex pickupIndex) { this.pickupIndex = pickupIndex; decayValue = 0f; }
        public bool isValid => pickupIndex.isValid;
    }

    public class PickupDef
    {
        public struct GrantContext
        {
            public CharacterBody body;
            public GenericPickupController controller;
            public bool shouldDestroy;
            public bool shouldNotify;
        }

        public PickupIndex pickupIndex = PickupIndex.none;
        public string internalName;
        public ItemIndex itemIndex = ItemIndex.None;
        public string nameToken;
    }

    /// <summary>Pickups by index; an item gets its pickup the first time it is looked up.</summary>
    public static class PickupCatalog
    {
        static readonly List<PickupDef> defs = new List<PickupDef>();
        static readonly Dictionary<ItemIndex, PickupIndex> byItem = new Dictionary<ItemIndex, PickupIndex>();

        public static int pickupCount => defs.Count;

        public static PickupIndex FindPickupIndex(ItemIndex itemIndex)
        {
            if (itemIndex == ItemIndex.None || (int)itemIndex < 0) return PickupIndex.none;
            if (byItem.TryGetValue(itemIndex, out PickupIndex found)) return found;
            var index = new PickupIndex(defs.Count);
            // The entry gets a numeric internalName and no nameToken here, whereas the game's
            // catalog takes both from the item's own definition.
            defs.Add(new PickupDef { pickupIndex = index, itemIndex = itemIndex, internalName = "ItemIndex." + (int)itemIndex });
            byItem[itemIndex] = index;
            return index;
        }

        public static PickupDef GetPickupDef(PickupIndex pickupIndex)
            => pickupIndex.value >= 0 && pickupIndex.value < defs.Count ? defs[pickupIndex.value] : null;
    }

    /// <summary>A pickup in the world: touching (AttemptGrant) gives it to a body through ItemDef.AttemptGrant.</summary>
    public class GenericPickupController : MonoBehaviour
    {
        public struct CreatePickupInfo
        {
            public PickupIndex pickupIndex;
            public Vector3 position;
            public Quaternion rotation;
            public UniquePickup pickup { get => new UniquePickup(pickupIndex); set => pickupIndex = value.pickupIndex; }
        }

        public UniquePickup pickup;
        public bool consumed;

        /// <summary>
        /// Only a bare object carrying this component is made here, whereas the game spawns its
        /// networked pickup prefab.
        /// </summary>
        public static GenericPickupController CreatePickup(in CreatePickupInfo createPickupInfo)
        {
            var go = new GameObject("GenericPickup");
            go.transform.position = createPickupInfo.position;
            go.transform.rotation = createPickupInfo.rotation;
            GenericPickupController controller = go.AddComponent<GenericPickupController>();
            controller.pickup = new UniquePickup(createPickupInfo.pickupIndex);
            return controller;
        }

        public void AttemptGrant(CharacterBody body)
        {
            if (consumed || !body) return;
            var context = new PickupDef.GrantContext { body = body, controller = this, shouldNotify = true };
            ItemDef.AttemptGrant(ref context);
            if (context.shouldDestroy) { consumed = true; Destroy(gameObject); }
        }
    }

    /// <summary>A dropped pickup on its way down: it lands on the ground as a GenericPickupController.</summary>
    public class PickupDropletController : MonoBehaviour
    {
        /// <summary>Every droplet made, in order (what the game would show flying out).</summary>
        public static readonly List<(GenericPickupController.CreatePickupInfo info, Vector3 position, Vector3 velocity)> created = new List<(GenericPickupController.CreatePickupInfo, Vector3, Vector3)>();
        public GenericPickupController.CreatePickupInfo createPickupInfo;
        public Vector3 velocity;

        public static void CreatePickupDroplet(GenericPickupController.CreatePickupInfo pickupInfo, Vector3 position, Vector3 velocity)
        {
            created.Add((pickupInfo, position, velocity));
            var go = new GameObject("PickupDroplet");
            go.transform.position = position;
            PickupDropletController droplet = go.AddComponent<PickupDropletController>();
            droplet.createPickupInfo = pickupInfo;
            droplet.velocity = velocity;
        }
        public static void CreatePickupDroplet(PickupIndex pickupIndex, Vector3 position, Vector3 velocity)
            => CreatePickupDroplet(new GenericPickupController.CreatePickupInfo { pickupIndex = pickupIndex, rotation = Quaternion.identity }, position, velocity);

        /// <summary>
        /// Landing is decided by height alone. The droplet settles once its next step would reach
        /// or pass y = 0 and ignores every collider, whereas the game's droplet lands when its
        /// rigidbody collides with the ground.
        /// </summary>
        void FixedUpdate()
        {
            velocity += Physics.gravity * Time.fixedDeltaTime;
            Vector3 next = transform.position + velocity * Time.fixedDeltaTime;
            if (next.y <= 0f || velocity.y <= 0f && transform.position.y <= 0f || velocity == Vector3.zero)
            {
                GenericPickupController.CreatePickupInfo info = createPickupInfo;
                info.position = new Vector3(next.x, Mathf.Max(0f, Math.Min(next.y, transform.position.y)), next.z);
                GenericPickupController.CreatePickup(info);
                Destroy(gameObject);
                return;
            }
            transform.position = next;
        }
    }
}
