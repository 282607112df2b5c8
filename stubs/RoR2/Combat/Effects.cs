// Stand-in for the game's effects (EffectManager recording each spawn in a static list and instantiating the
// prefab, EffectData, EffectComponent, EffectDef, EffectCatalog, VFXAttributes and the timer/visual components
// src/ sets up) and Util (sounds recorded in a static list, spread, rolls, cleansing, shuffles, raycasts).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public enum EffectIndex { Invalid = -1 }

    public class EffectData
    {
        public Vector3 origin;
        public Vector3 start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public Color32 color = new Color32(255, 255, 255, 255);
        public float genericFloat;
        public uint genericUInt;
        public bool genericBool;
        public GameObject rootObject;
        public int modelChildIndex = -1;
        public bool forceUnpooled;
        public NetworkSoundEventIndex networkSoundEventIndex = NetworkSoundEventIndex.Invalid;
        public HurtBox hurtBoxReference;
        public GameObject childLocatorObject;

        public void SetHurtBoxReference(HurtBox hurtBox) { hurtBoxReference = hurtBox; rootObject = hurtBox ? hurtBox.gameObject : null; }
        public void SetChildLocatorTransformReference(GameObject rootObject, int childIndex) { this.rootObject = rootObject; modelChildIndex = childIndex; }
        public EffectData Clone() => (EffectData)MemberwiseClone();
    }

    public enum NetworkSoundEventIndex { Invalid = -1 }

    public class EffectComponent : MonoBehaviour
    {
        public EffectIndex effectIndex = EffectIndex.Invalid;
        public EffectData effectData;
        public bool applyScale;
        public bool parentToReferencedTransform;
        public bool positionAtReferencedTransform;
        public string soundName = "";
    }

    public class EffectDef
    {
        public GameObject prefab;
        public EffectIndex index = EffectIndex.Invalid;
        public string prefabName => prefab ? prefab.name : "";
        public EffectComponent prefabEffectComponent => prefab ? prefab.GetComponent<EffectComponent>() : null;
        public EffectDef() { }
        public EffectDef(GameObject prefab) { this.prefab = prefab; }
    }

    public static class EffectCatalog
    {
        static EffectDef[] effectDefs = Array.Empty<EffectDef>();
        public static int effectCount => effectDefs.Length;

        /// <summary>Indexes the given effect defs in order, setting each def's index and its prefab's EffectComponent.effectIndex.</summary>
        public static void SetEffectDefs(EffectDef[] newEffectDefs)
        {
            effectDefs = (newEffectDefs ?? Array.Empty<EffectDef>()).Where(d => d != null).ToArray();
            for (int i = 0; i < effectDefs.Length; i++)
            {
                effectDefs[i].index = (EffectIndex)i;
                EffectComponent c = effectDefs[i].prefabEffectComponent;
                if (c != null) c.effectIndex = (EffectIndex)i;
            }
        }
        public static EffectDef GetEffectDef(EffectIndex effectIndex) => (int)effectIndex >= 0 && (int)effectIndex < effectDefs.Length ? effectDefs[(int)effectIndex] : null;
        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab) => effectDefs.FirstOrDefault(d => d.prefab == prefab)?.index ?? EffectIndex.Invalid;
    }

    public static class EffectManager
    {
        /// <summary>One spawn request: the prefab, its data, and the instance made.</summary>
        public class Spawned
        {
            public GameObject prefab;
            public EffectData effectData;
            public bool transmit;
            public GameObject instance;
            public string muzzleName;
        }

        /// <summary>Every effect spawned, in order (tests read and clear it).</summary>
        public static readonly List<Spawned> spawned = new List<Spawned>();

        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            var record = new Spawned { prefab = effectPrefab, effectData = effectData?.Clone(), transmit = transmit };
            spawned.Add(record);
            // Any prefab is instantiated here, whether or not it is in the catalog, and transmit
            // is only recorded; the game's SpawnEffect looks the prefab up in EffectCatalog and
            // spawns nothing for one that is not listed.
            if (!effectPrefab || effectData == null) return;
            GameObject instance = UnityEngine.Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            EffectComponent component = instance.GetComponent<EffectComponent>();
            if (component)
            {
                component.effectData = effectData.Clone();
                if (component.applyScale) instance.transform.localScale = new Vector3(effectData.scale, effectData.scale, effectData.scale);
            }
            record.instance = instance;
        }

        public static void SpawnEffect(EffectIndex effectIndex, EffectData effectData, bool transmit)
            => SpawnEffect(EffectCatalog.GetEffectDef(effectIndex)?.prefab, effectData, transmit);

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            if (!obj) return;
            ModelLocator modelLocator = obj.GetComponent<ModelLocator>();
            ChildLocator childLocator = modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<ChildLocator>() : null;
            Transform muzzle = childLocator ? childLocator.FindChild(muzzleName) : null;
            // When no muzzle child is found, this stub falls back to the object's position,
            // whereas the game spawns no flash at all. It also sets rootObject without the child
            // index that the game records.
            var data = new EffectData { origin = muzzle ? muzzle.position : obj.transform.position, rootObject = obj };
            SpawnEffect(effectPrefab, data, transmit);
            spawned[spawned.Count - 1].muzzleName = muzzleName;
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit)
            => SpawnEffect(effectPrefab, new EffectData { origin = position, rotation = rotation }, transmit);
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority { Low, Medium, Always }
        public enum VFXIntensity { Low, Medium, High }
        public VFXPriority vfxPriority;
        public VFXIntensity vfxIntensity;
        public bool DoNotPool;
    }

    /// <summary>Destroys its object after duration.</summary>
    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        public float age;
        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age > duration) Destroy(gameObject);
        }
    }

    /// <summary>Kills its body (or destroys its object) after duration.</summary>
    public class KillOnTimer : MonoBehaviour
    {
        public float duration;
        public float age;
        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age <= duration) return;
            HealthComponent hc = GetComponent<HealthComponent>();
            if (hc && hc.alive) hc.Suicide();
            else if (!hc) Destroy(gameObject);
        }
    }

    /// <summary>Destroys its object when its particles end; the stand-in has no particles, so after a second.</summary>
    public class DestroyOnParticleEnd : MonoBehaviour
    {
        public float age;
        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age > 1f) Destroy(gameObject);
        }
    }

    public class ShakeEmitter : MonoBehaviour
    {
        public bool shakeOnStart = true;
        public bool shakeOnEnable;
        public float duration;
        public float radius;
        public float amplitudeTimeDecay;
    }

    public class Tracer : MonoBehaviour
    {
        public float speed = 1f;
        public float length = 1f;
        public Transform startTransform;
        public GameObject beamObject;
    }

    public class ScaleParticleSystemDuration : MonoBehaviour
    {
        public float initialDuration = 1f;
        public float newDuration = 1f;
    }

    public class BezierCurveLine : MonoBehaviour
    {
        public Vector3 v0;
        public Vector3 v1;
        public Vector3 p0;
        public Transform endTransform;
        public Vector3 windFrequency;
        public float windMagnitude;
    }

    public class TetherVfxOrigin : MonoBehaviour
    {
        public GameObject tetherPrefab;
        public List<Transform> tetheredTransforms = new List<Transform>();
        public List<GameObject> tethers = new List<GameObject>();
        public Transform originTransform;

        public void SetTransform(Transform origin) => originTransform = origin;

        /// <summary>Keeps one tether instance per tethered transform.</summary>
        public void SetTetheredTransforms(List<Transform> tetheredTransforms)
        {
            foreach (GameObject t in tethers) if (t) Destroy(t);
            tethers = new List<GameObject>();
            this.tetheredTransforms = tetheredTransforms != null ? new List<Transform>(tetheredTransforms) : new List<Transform>();
            if (!tetherPrefab) return;
            foreach (Transform target in this.tetheredTransforms)
            {
                GameObject tether = Instantiate(tetherPrefab, transform.position, Quaternion.identity);
                BezierCurveLine line = tether.GetComponent<BezierCurveLine>();
                if (line) line.endTransform = target;
                tethers.Add(tether);
            }
        }
    }

    public class FlashEmission : MonoBehaviour
    {
        public float age = float.PositiveInfinity;
        public float duration = 1f;
        public int flashCount;
        public void StartFlash() { age = 0f; flashCount++; }
        void Update() => age += Time.deltaTime;
    }

    public static class Util
    {
        /// <summary>Every sound asked for, in order (tests read and clear it).</summary>
        public static readonly List<(string soundString, GameObject gameObject)> sounds = new List<(string, GameObject)>();

        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            // No audio plays here; the return value is the list's new count, not a sound-engine
            // playing id.
            if (string.IsNullOrEmpty(soundString)) return 0;
            sounds.Add((soundString, gameObject));
            return (uint)sounds.Count;
        }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
            => forward.sqrMagnitude > Mathf.Epsilon ? Quaternion.LookRotation(forward) : Quaternion.identity;
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward, Vector3 upwards)
            => forward.sqrMagnitude > Mathf.Epsilon ? Quaternion.LookRotation(forward, upwards) : Quaternion.identity;

        /// <summary>Turns aimDirection by a random spread angle plus the bonus yaw and pitch (deterministic when the spread is 0).</summary>
        public static Vector3 ApplySpread(Vector3 aimDirection, float minSpread, float maxSpread, float spreadYawScale, float spreadPitchScale, float bonusYaw = 0f, float bonusPitch = 0f)
        {
            Vector3 up = Vector3.up;
            Vector3 right = Vector3.Cross(up, aimDirection);
            if (right.sqrMagnitude < 1e-6f) right = Vector3.right;
            float spread = maxSpread > minSpread ? UnityEngine.Random.Range(minSpread, maxSpread) : minSpread;
            float roll = spread != 0f ? UnityEngine.Random.Range(0f, 360f) : 0f;
            Vector3 offset = Quaternion.AngleAxis(roll, Vector3.forward) * Vector3.up;
            float yaw = offset.x * spread * spreadYawScale + bonusYaw;
            float pitch = offset.y * spread * spreadPitchScale + bonusPitch;
            return Quaternion.AngleAxis(yaw, up) * (Quaternion.AngleAxis(-pitch, right) * aimDirection);
        }

        /// <summary>True with the given percent chance (0-100).</summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        {
            // effectOriginMaster is ignored, so the master's luck never enters the roll as it does
            // in the game.
            if (percentChance <= 0f) return false;
            return UnityEngine.Random.Range(0f, 100f) < percentChance;
        }

        /// <summary>
        /// luck is ignored here; the game rolls again once per point of luck and keeps the better
        /// result, or the worse one for negative luck.
        /// </summary>
        public static bool CheckRoll(float percentChance, float luck, CharacterMaster effectOriginMaster) => CheckRoll(percentChance, effectOriginMaster);

        /// <summary>Removes debuffs, buffs, cooldowns and DoTs from the body as asked.</summary>
        public static void CleanseBody(CharacterBody characterBody, bool removeDebuffs, bool removeBuffs, bool removeCooldownBuffs, bool removeDots, bool removeStun, bool removeNearbyProjectiles)
        {
            // removeNearbyProjectiles is ignored in this stub; the game also destroys projectiles
            // of other teams near the body.
            if (!characterBody) return;
            foreach (BuffDef buff in characterBody.activeBuffs)
            {
                bool remove = buff.isDebuff ? removeDebuffs : buff.isCooldown ? removeCooldownBuffs : removeBuffs;
                if (remove && buff.eliteDef == null)
                {
                    characterBody.ClearTimedBuffs(buff);
                    while (characterBody.HasBuff(buff)) characterBody.RemoveBuff(buff);
                }
            }
            if (removeDots)
            {
                DotController dots = DotController.FindDotController(characterBody.gameObject);
                if (dots) dots.RemoveAllDots();
            }
            if (removeStun)
            {
                SetStateOnHurt setStateOnHurt = characterBody.GetComponent<SetStateOnHurt>();
                if (setStateOnHurt) setStateOnHurt.Cleanse();
            }
        }

        public static void ShuffleArray<T>(T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (array[i], array[j]) = (array[j], array[i]);
            }
        }

        public static void ShuffleList<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        /// <summary>A raycast that ignores the casting object itself.</summary>
        public static bool CharacterRaycast(GameObject bodyObject, Ray ray, out RaycastHit hitInfo, float maxDistance, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Physics.Raycast(ray, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
    }
}
