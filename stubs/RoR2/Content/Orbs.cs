// Stand-in for RoR2.Orbs: orbs travel from an origin to a target hurt box; the orb manager (a live object
// made on first use) calls Begin when an orb is added and OnArrival once its duration has passed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2.Orbs
{
    public abstract class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        public float duration;
        /// <summary>The world time at which the orb arrives (set by OrbManager after Begin).</summary>
        public float arrivalTime;

        public float distanceToTarget => target ? Vector3.Distance(origin, target.transform.position) : 0f;
        public float timeUntilArrival => arrivalTime - Time.fixedTime;

        public virtual void Begin() { }
        public virtual void OnArrival() { }
    }

    /// <summary>An orb that deals its damage to the target's health component on arrival.</summary>
    public class GenericDamageOrb : Orb
    {
        public float speed = 60f;
        public float damageValue;
        public GameObject attacker;
        public TeamIndex teamIndex;
        public bool isCrit;
        public ProcChainMask procChainMask;
        public float procCoefficient = 0.2f;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;

        public override void Begin()
        {
            duration = distanceToTarget / speed;
        }

        public override void OnArrival()
        {
            if (!target) return;
            HealthComponent healthComponent = target.healthComponent;
            if (!healthComponent) return;
            var damageInfo = new DamageInfo
            {
                damage = damageValue,
                attacker = attacker,
                crit = isCrit,
                procChainMask = procChainMask,
                procCoefficient = procCoefficient,
                position = target.transform.position,
                damageColorIndex = damageColorIndex,
                damageType = damageType
            };
            healthComponent.TakeDamage(damageInfo);
        }
    }

    public class OrbManager : MonoBehaviour
    {
        static OrbManager current;

        /// <summary>The scene's orb manager; one is made (a live object) when there is none.</summary>
        public static OrbManager instance
        {
            get
            {
                if (!current) current = new GameObject("OrbManager").AddComponent<OrbManager>();
                return current;
            }
        }

        /// <summary>The orbs on their way, in the order they were added.</summary>
        public readonly List<Orb> travellingOrbs = new List<Orb>();

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orb.arrivalTime = Time.fixedTime + orb.duration;
            travellingOrbs.Add(orb);
        }

        public void FixedUpdate()
        {
            foreach (Orb orb in travellingOrbs.Where(o => o.arrivalTime <= Time.fixedTime + 1e-5f).ToList())
            {
                travellingOrbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }

    /// <summary>Orb effect prefabs by their resources path.</summary>
    public static class OrbStorageUtility
    {
        public static GameObject Get(string path) => LegacyResourcesAPI.Load<GameObject>(path);
    }
}
