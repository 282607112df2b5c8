// Stand-in for the game's teams, hurt boxes, searches and attacks (SphereSearch, BullseyeSearch, BlastAttack,
// BulletAttack, OverlapAttack), LayerIndex, GlobalEventManager (damage and death events) and DotController;
// bodies are found through the live CharacterBody instances by distance and team.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    public enum TeamIndex : sbyte { None = -1, Neutral, Player, Monster, Lunar, Void, Count }

    public struct TeamMask
    {
        public byte a;
        public static TeamMask none => default;
        public static TeamMask all => new TeamMask { a = 0x1F };
        public static TeamMask allButNeutral { get { TeamMask m = all; m.RemoveTeam(TeamIndex.Neutral); return m; } }
        public bool HasTeam(TeamIndex teamIndex) => teamIndex >= 0 && (a & (1 << (int)teamIndex)) != 0;
        public void AddTeam(TeamIndex teamIndex) { if (teamIndex >= 0) a |= (byte)(1 << (int)teamIndex); }
        public void RemoveTeam(TeamIndex teamIndex) { if (teamIndex >= 0) a &= (byte)~(1 << (int)teamIndex); }
        /// <summary>Every team but the given one and Neutral.</summary>
        public static TeamMask GetEnemyTeams(TeamIndex teamIndex) { TeamMask m = allButNeutral; m.RemoveTeam(teamIndex); return m; }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            if (!gameObject) return TeamIndex.None;
            TeamComponent team = gameObject.GetComponent<TeamComponent>();
            if (team) return team.teamIndex;
            TeamFilter filter = gameObject.GetComponent<TeamFilter>();
            return filter ? filter.teamIndex : TeamIndex.None;
        }
    }

    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
    }

    public static class TeamManager
    {
        /// <summary>Whether an attacker on one team may hurt a victim on the other (no friendly fire).</summary>
        public static bool IsTeamEnemy(TeamIndex teamA, TeamIndex teamB) => teamA == TeamIndex.None || teamB == TeamIndex.None || teamA != teamB;
    }

    /// <summary>A hittable part of a body; the searches hand these out.</summary>
    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public bool isBullseye = true;
        public bool isSniperTarget;
        public TeamIndex teamIndex => healthComponent && healthComponent.body ? healthComponent.body.teamIndex : TeamIndex.None;

        void Awake() { if (!healthComponent) healthComponent = GetComponentInParent<HealthComponent>(); }

        /// <summary>The body's main hurt box (one is added to the body when it has none).</summary>
        public static HurtBox Of(CharacterBody body)
        {
            if (body.mainHurtBox) return body.mainHurtBox;
            HurtBox box = body.GetComponentInChildren<HurtBox>() ?? body.gameObject.AddComponent<HurtBox>();
            if (!box.healthComponent) box.healthComponent = body.healthComponent;
            body.mainHurtBox = box;
            return box;
        }

        /// <summary>The live, living bodies (their main hurt boxes).</summary>
        public static IEnumerable<HurtBox> Live()
            => CharacterBody.instancesList.ToList().Where(b => b && b.gameObject.activeInHierarchy && b.healthComponent && b.healthComponent.alive).Select(Of);
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = Array.Empty<HurtBox>();
        public HurtBox mainHurtBox;
        public int hurtBoxesDeactivatorCounter;
    }

    public class HitBox : MonoBehaviour { }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName = "";
        public HitBox[] hitBoxes = Array.Empty<HitBox>();
    }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => (LayerMask)(intVal >= 0 ? 1 << intVal : 0);
        public LayerMask collisionMask => mask;

        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 10 };
        public static readonly LayerIndex defaultLayer = new LayerIndex { intVal = 0 };
        public static readonly LayerIndex fakeActor = new LayerIndex { intVal = 23 };
        public static readonly LayerIndex playerFakeActor = new LayerIndex { intVal = 24 };
        public static readonly LayerIndex enemyFakeActor = new LayerIndex { intVal = 25 };

        public static LayerIndex GetAppropriateFakeLayerForTeam(TeamIndex teamIndex)
            => teamIndex == TeamIndex.Player ? playerFakeActor : teamIndex == TeamIndex.Monster ? enemyFakeActor : fakeActor;

        public static class CommonMasks
        {
            public static readonly LayerMask bullet = (LayerMask)((1 << 11) | (1 << 10));
            public static readonly LayerMask characterBodiesOrDefault = (LayerMask)((1 << 0) | (1 << 8));
        }
    }

    /// <summary>Hurt boxes of live bodies within radius of origin.</summary>
    public class SphereSearch
    {
        public Vector3 origin;
        public float radius;
        public LayerMask mask;
        public QueryTriggerInteraction queryTriggerInteraction;
        List<HurtBox> candidates = new List<HurtBox>();

        /// <summary>
        /// mask and queryTriggerInteraction are ignored. Candidates are the main hurt boxes of live
        /// bodies whose core lies within radius plus the body's radius. The game's SphereSearch
        /// gathers colliders on mask with a physics overlap instead.
        /// </summary>
        public SphereSearch RefreshCandidates()
        {
            candidates = HurtBox.Live().Where(h => Vector3.Distance(h.healthComponent.body.corePosition, origin) <= radius + h.healthComponent.body.radius).ToList();
            return this;
        }
        public SphereSearch OrderCandidatesByDistance() { candidates = candidates.OrderBy(h => Vector3.Distance(h.transform.position, origin)).ToList(); return this; }
        public SphereSearch FilterCandidatesByDistinctHurtBoxEntities() { candidates = candidates.GroupBy(h => h.healthComponent).Select(g => g.First()).ToList(); return this; }
        public SphereSearch FilterCandidatesByHurtBoxTeam(TeamMask mask) { candidates = candidates.Where(h => mask.HasTeam(h.teamIndex)).ToList(); return this; }
        public SphereSearch ClearCandidates() { candidates.Clear(); return this; }
        public HurtBox[] GetHurtBoxes() => candidates.ToArray();
        public void GetHurtBoxes(List<HurtBox> dest) => dest.AddRange(candidates);
    }

    /// <summary>Hurt boxes of live bodies in a cone (angle and distance), by team, sorted.</summary>
    public class BullseyeSearch
    {
        public enum SortMode { None, Distance, Angle, DistanceAndAngle }
        public CharacterBody viewer;
        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float minDistanceFilter;
        public float maxDistanceFilter = float.PositiveInfinity;
        public float minAngleFilter;
        public float maxAngleFilter = 180f;
        public bool filterByLoS = true;
        public bool filterByDistinctEntity;
        public TeamMask teamMaskFilter = TeamMask.all;
        public SortMode sortMode = SortMode.Distance;
        List<HurtBox> candidates = new List<HurtBox>();

        /// <summary>
        /// filterByLoS and filterByDistinctEntity are never read. A target behind a wall still
        /// counts, while the game's BullseyeSearch drops it by a raycast when filterByLoS is set.
        /// </summary>
        public void RefreshCandidates()
        {
            IEnumerable<(HurtBox box, float distance, float angle)> found = HurtBox.Live()
                .Where(h => teamMaskFilter.HasTeam(h.teamIndex) && (!viewer || h.healthComponent.body != viewer))
                .Select(h =>
                {
                    Vector3 to = h.healthComponent.body.corePosition - searchOrigin;
                    float angle = searchDirection.sqrMagnitude > 0f && to.sqrMagnitude > 0f ? Vector3.Angle(searchDirection, to) : 0f;
                    return (h, to.magnitude, angle);
                })
                .Where(c => c.Item2 >= minDistanceFilter && c.Item2 <= maxDistanceFilter && c.Item3 >= minAngleFilter && c.Item3 <= maxAngleFilter);
            if (sortMode == SortMode.Distance) found = found.OrderBy(c => c.distance);
            else if (sortMode == SortMode.Angle) found = found.OrderBy(c => c.angle);
            else if (sortMode == SortMode.DistanceAndAngle) found = found.OrderBy(c => c.distance * c.angle);
            candidates = found.Select(c => c.box).ToList();
        }
        public void FilterOutGameObject(GameObject gameObject) => candidates.RemoveAll(h => h.healthComponent.gameObject == gameObject);
        public IEnumerable<HurtBox> GetResults() => candidates.ToList();
    }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }
        public struct HitPoint
        {
            public HurtBox hurtBox;
            public Vector3 hitPosition;
            public float distance;
        }
        public struct Result
        {
            public int hitCount;
            public HitPoint[] hitPoints;
        }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex = TeamIndex.None;
        public AttackerFiltering attackerFiltering;
        public Vector3 position;
        public float radius;
        public FalloffModel falloffModel = FalloffModel.Linear;
        public float baseDamage;
        public float baseForce;
        public Vector3 bonusForce;
        public bool crit;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public float procCoefficient = 1f;
        public ProcChainMask procChainMask;
        public bool canRejectForce = true;

        /// <summary>Hits each living body within radius whose team is an enemy of teamIndex, damage scaled by falloff.</summary>
        public Result Fire()
        {
            CharacterBody attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
            var hits = new List<HitPoint>();
            // Targets come from live bodies rather than the game's physics overlap of colliders,
            // so terrain and other colliders never shield a body from the blast.
            foreach (HurtBox box in HurtBox.Live().ToList())
            {
                CharacterBody body = box.healthComponent.body;
                bool isSelf = attackerBody && body == attackerBody;
                if (isSelf && attackerFiltering == AttackerFiltering.NeverHitSelf) continue;
                if (!isSelf && !TeamManager.IsTeamEnemy(teamIndex, body.teamIndex)) continue;
                if (isSelf && attackerFiltering != AttackerFiltering.AlwaysHitSelf && attackerFiltering != AttackerFiltering.AlwaysHit) continue;
                float distance = Mathf.Max(0f, Vector3.Distance(body.corePosition, position) - body.radius);
                if (distance > radius) continue;
                hits.Add(new HitPoint { hurtBox = box, hitPosition = body.corePosition, distance = distance });
            }
            foreach (HitPoint hit in hits)
            {
                float falloff = Falloff(hit.distance);
                var info = new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    damage = baseDamage * falloff,
                    crit = crit,
                    position = hit.hitPosition,
                    force = (hit.hitPosition - position).normalized * baseForce * falloff + bonusForce,
                    damageType = damageType,
                    damageColorIndex = damageColorIndex,
                    procCoefficient = procCoefficient,
                    procChainMask = procChainMask,
                    canRejectForce = canRejectForce,
                };
                if (hit.hurtBox.healthComponent) hit.hurtBox.healthComponent.TakeDamage(info);
            }
            return new Result { hitCount = hits.Count, hitPoints = hits.ToArray() };
        }

        float Falloff(float distance)
        {
            float t = radius > 0f ? Mathf.Clamp01(distance / radius) : 0f;
            switch (falloffModel)
            {
                case FalloffModel.None: return 1f;
                case FalloffModel.Linear: return 1f - t;
                case FalloffModel.SweetSpot: return 1f - (t > 0.5f ? 0.75f : 0f);
                default: return 1f - t * t;
            }
        }
    }

    /// <summary>Bullets along aimVector (with spread) hitting the nearest enemy body within radius of the line.</summary>
    public class BulletAttack
    {
        public GameObject owner;
        public GameObject weapon;
        public Vector3 origin;
        public Vector3 aimVector;
        public float minSpread;
        public float maxSpread;
        public float spreadPitchScale = 1f;
        public float spreadYawScale = 1f;
        public uint bulletCount = 1;
        public float damage = 1f;
        public float force;
        public bool isCrit;
        public string muzzleName = "";
        public float procCoefficient = 1f;
        public GameObject hitEffectPrefab;
        public bool HitEffectNormal = true;
        public GameObject tracerEffectPrefab;
        public float radius;
        public float maxDistance = 200f;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public bool smartCollision;
        public LayerMask stopperMask;
        public LayerMask hitMask;
        public ProcChainMask procChainMask;

        /// <summary>
        /// stopperMask, hitMask, smartCollision and muzzleName are unused and no raycast is made.
        /// World geometry never stops a bullet here, unlike the game's BulletAttack, which ends a
        /// bullet where it strikes the stopper mask.
        /// </summary>
        public void Fire()
        {
            TeamIndex team = TeamComponent.GetObjectTeam(owner);
            CharacterBody ownerBody = owner ? owner.GetComponent<CharacterBody>() : null;
            for (uint i = 0; i < bulletCount; i++)
            {
                Vector3 direction = Util.ApplySpread(aimVector, minSpread, maxSpread, spreadYawScale, spreadPitchScale, 0f, 0f).normalized;
                HurtBox best = null;
                float bestAlong = maxDistance;
                foreach (HurtBox box in HurtBox.Live().ToList())
                {
                    CharacterBody body = box.healthComponent.body;
                    if (body == ownerBody || !TeamManager.IsTeamEnemy(team, body.teamIndex)) continue;
                    Vector3 to = body.corePosition - origin;
                    float along = Vector3.Dot(to, direction);
                    if (along < 0f || along > bestAlong) continue;
                    if ((to - direction * along).magnitude > radius + body.radius) continue;
                    best = box;
                    bestAlong = along;
                }
                Vector3 end = origin + direction * bestAlong;
                if (tracerEffectPrefab) EffectManager.SpawnEffect(tracerEffectPrefab, new EffectData { origin = end, start = origin }, true);
                if (!best) continue;
                if (hitEffectPrefab) EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = end }, true);
                best.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = owner,
                    inflictor = weapon,
                    damage = damage,
                    crit = isCrit,
                    position = end,
                    force = direction * force,
                    damageType = damageType,
                    damageColorIndex = damageColorIndex,
                    procCoefficient = procCoefficient,
                    procChainMask = procChainMask,
                });
            }
        }
    }

    /// <summary>A melee hit on enemy bodies inside the hit boxes of hitBoxGroup, each body once.</summary>
    public class OverlapAttack
    {
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex = TeamIndex.None;
        public AttackerFiltering attackerFiltering = AttackerFiltering.NeverHitSelf;
        public HitBoxGroup hitBoxGroup;
        public float damage = 1f;
        public Vector3 forceVector;
        public float pushAwayForce;
        public bool isCrit;
        public float procCoefficient = 1f;
        public GameObject hitEffectPrefab;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public readonly List<HealthComponent> ignoredHealthComponentList = new List<HealthComponent>();

        public bool Fire(List<HurtBox> hitResults = null)
        {
            if (!hitBoxGroup) return false;
            bool hitAny = false;
            CharacterBody attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
            foreach (HurtBox box in HurtBox.Live().ToList())
            {
                HealthComponent hc = box.healthComponent;
                if (ignoredHealthComponentList.Contains(hc) || hc.body == attackerBody || !TeamManager.IsTeamEnemy(teamIndex, hc.body.teamIndex)) continue;
                // Each hit box counts as a sphere of half its largest local scale, where the game
                // tests the box shape itself. pushAwayForce and hitEffectPrefab are unused. The
                // attacker's body is always skipped, whatever attackerFiltering says.
                bool inside = hitBoxGroup.hitBoxes.Any(h => h && Vector3.Distance(h.transform.position, hc.body.corePosition) <= 0.5f * Mathf.Max(h.transform.localScale.x, Mathf.Max(h.transform.localScale.y, h.transform.localScale.z)) + hc.body.radius);
                if (!inside) continue;
                ignoredHealthComponentList.Add(hc);
                hitResults?.Add(box);
                hitAny = true;
                hc.TakeDamage(new DamageInfo { attacker = attacker, inflictor = inflictor, damage = damage, crit = isCrit, position = hc.body.corePosition, force = forceVector, damageType = damageType, damageColorIndex = damageColorIndex, procCoefficient = procCoefficient, procChainMask = procChainMask });
            }
            return hitAny;
        }
    }

    /// <summary>The game's damage and death events; ProcessHitEnemy runs the on-hit effects of a hit.</summary>
    public class GlobalEventManager : MonoBehaviour
    {
        static GlobalEventManager current;
        public static GlobalEventManager instance => current ? current : (current = new GameObject("GlobalEventManager").AddComponent<GlobalEventManager>());

        public static event Action<DamageReport> onServerDamageDealt;
        public static event Action<DamageReport> onCharacterDeathGlobal;

        public static class CommonAssets
        {
            public static GameObject sureProcPrefab = GameObject.CreateTemplate("SureProcEffect");
        }

        public static void ServerDamageDealt(DamageReport damageReport) => onServerDamageDealt?.Invoke(damageReport);

        public void OnCharacterDeath(DamageReport damageReport) => onCharacterDeathGlobal?.Invoke(damageReport);

        /// <summary>On-hit effects: a victim under lunar ruin has the ruin damage over time renewed by each hit.</summary>
        public void ProcessHitEnemy(DamageInfo damageInfo, GameObject victim) => StandIn.Hooks.Chain<On.RoR2.GlobalEventManager.orig_ProcessHitEnemy>()(this, damageInfo, victim);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_ProcessHitEnemy(DamageInfo damageInfo, GameObject victim)
        {
            CharacterBody attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            CharacterBody victimBody = victim ? victim.GetComponent<CharacterBody>() : null;
            if (!attackerBody || !victimBody || damageInfo.procCoefficient <= 0f) return;
            // Only the lunar ruin renewal happens here; the game's ProcessHitEnemy also runs the
            // on-hit procs of the attacker's items.
            if (victimBody.HasBuff(DLC2Content.Buffs.lunarruin))
            {
                DotController.InflictDot(victimBody.gameObject, damageInfo.attacker, DotController.DotIndex.LunarRuin, 5f * damageInfo.procCoefficient, 1f);
            }
        }
    }

    public struct InflictDotInfo
    {
        public GameObject victimObject;
        public GameObject attackerObject;
        public DotController.DotIndex dotIndex;
        public float duration;
        public float damageMultiplier;
        public float totalDamage;
        public uint? maxStacksFromAttacker;
    }

    /// <summary>Damage over time on one victim: each stack deals its share every interval and raises onServerDamageDealt with its dotType.</summary>
    public class DotController : MonoBehaviour
    {
        /// <summary>
        /// Only three kinds exist here, while the game's DotIndex has many more. These values,
        /// LunarRuin's included, need not match the game's.
        /// </summary>
        public enum DotIndex { None = -1, Bleed, Burn, LunarRuin, Count }

        public class DotDef
        {
            public float interval;
            public float damageCoefficient;
            public DamageColorIndex damageColorIndex;
            public BuffDef associatedBuff;
        }

        public class DotStack
        {
            public DotIndex dotIndex;
            public DotDef dotDef;
            public GameObject attackerObject;
            public float timer;
            public float damage;
            public float tickTimer;
        }

        public static readonly List<DotDef> dotDefs = new List<DotDef>
        {
            new DotDef { interval = 0.25f, damageCoefficient = 0.2f, damageColorIndex = DamageColorIndex.Bleed },
            new DotDef { interval = 0.2f, damageCoefficient = 0.1f, damageColorIndex = DamageColorIndex.Item },
            new DotDef { interval = 0.5f, damageCoefficient = 0.1f, damageColorIndex = DamageColorIndex.Void },
        };

        public static DotDef GetDotDef(DotIndex dotIndex) => (int)dotIndex >= 0 && (int)dotIndex < dotDefs.Count ? dotDefs[(int)dotIndex] : null;

        /// <summary>Adds a DoT type (as DotAPI.RegisterDotDef does) and returns its index.</summary>
        public static DotIndex AddDotDef(DotDef dotDef)
        {
            dotDefs.Add(dotDef);
            return (DotIndex)(dotDefs.Count - 1);
        }

        public GameObject victimObject;
        public readonly List<DotStack> dotStackList = new List<DotStack>();
        public CharacterBody victimBody => victimObject ? victimObject.GetComponent<CharacterBody>() : null;

        public static DotController FindDotController(GameObject victimObject) => victimObject ? victimObject.GetComponent<DotController>() : null;

        public bool HasDotActive(DotIndex dotIndex) => dotStackList.Any(s => s.dotIndex == dotIndex);

        public static void InflictDot(ref InflictDotInfo inflictDotInfo)
        {
            GameObject victimObject = inflictDotInfo.victimObject;
            DotDef dotDef = GetDotDef(inflictDotInfo.dotIndex);
            if (!victimObject || dotDef == null) return;
            HealthComponent hc = victimObject.GetComponent<HealthComponent>();
            if (!hc || !hc.alive) return;
            DotController controller = FindDotController(victimObject);
            if (!controller)
            {
                controller = victimObject.AddComponent<DotController>();
                controller.victimObject = victimObject;
            }
            CharacterBody attackerBody = inflictDotInfo.attackerObject ? inflictDotInfo.attackerObject.GetComponent<CharacterBody>() : null;
            // totalDamage is never read, while the game uses it when set to size the stack. Here a
            // stack's damage always comes from the attacker's damage stat, the coefficient and the
            // multiplier.
            float multiplier = inflictDotInfo.damageMultiplier == 0f ? 1f : inflictDotInfo.damageMultiplier;
            float damage = (attackerBody ? attackerBody.damage : 0f) * dotDef.damageCoefficient * multiplier;
            DotIndex dotIndex = inflictDotInfo.dotIndex;
            GameObject attackerObject = inflictDotInfo.attackerObject;
            if (inflictDotInfo.maxStacksFromAttacker is uint cap)
            {
                var mine = controller.dotStackList.Where(s => s.dotIndex == dotIndex && s.attackerObject == attackerObject).OrderBy(s => s.timer).ToList();
                if (mine.Count >= cap) { mine[0].timer = inflictDotInfo.duration; return; }
            }
            controller.dotStackList.Add(new DotStack { dotIndex = inflictDotInfo.dotIndex, dotDef = dotDef, attackerObject = inflictDotInfo.attackerObject, timer = inflictDotInfo.duration, damage = damage });
            if (dotDef.associatedBuff != null && controller.victimBody) controller.victimBody.AddBuff(dotDef.associatedBuff);
        }

        public static void InflictDot(GameObject victimObject, GameObject attackerObject, DotIndex dotIndex, float duration = 8f, float damageMultiplier = 1f, uint? maxStacksFromAttacker = null)
        {
            var info = new InflictDotInfo { victimObject = victimObject, attackerObject = attackerObject, dotIndex = dotIndex, duration = duration, damageMultiplier = damageMultiplier, maxStacksFromAttacker = maxStacksFromAttacker };
            InflictDot(ref info);
        }

        public void RemoveAllDots()
        {
            foreach (DotStack s in dotStackList.ToList()) RemoveStack(s);
        }

        void RemoveStack(DotStack s)
        {
            dotStackList.Remove(s);
            if (s.dotDef.associatedBuff != null && victimBody) victimBody.RemoveBuff(s.dotDef.associatedBuff);
        }

        void FixedUpdate()
        {
            HealthComponent hc = victimObject ? victimObject.GetComponent<HealthComponent>() : null;
            float dt = Time.fixedDeltaTime;
            foreach (DotStack s in dotStackList.ToList())
            {
                s.timer -= dt;
                s.tickTimer += dt;
                if (s.tickTimer >= s.dotDef.interval - 1e-5f && hc && hc.alive)
                {
                    s.tickTimer -= s.dotDef.interval;
                    hc.TakeDamage(new DamageInfo
                    {
                        attacker = s.attackerObject,
                        damage = s.damage,
                        position = hc.transform.position,
                        damageColorIndex = s.dotDef.damageColorIndex,
                        damageType = DamageType.Generic,
                        procCoefficient = 0f,
                        dotIndex = s.dotIndex,
                    });
                }
                if (s.timer <= 0f) RemoveStack(s);
            }
            if (dotStackList.Count == 0) Destroy(this);
        }
    }

    /// <summary>Puts its body in a frozen (or stunned) state for a while when asked.</summary>
    public class SetStateOnHurt : MonoBehaviour
    {
        public bool canBeFrozen = true;
        public bool canBeStunned = true;
        public bool canBeHitStunned = true;
        public float frozenTimer;
        public float stunTimer;
        public bool isFrozen => frozenTimer > 0f;
        public bool isStunned => stunTimer > 0f;

        public void SetFrozen(float duration) => StandIn.Hooks.Chain<On.RoR2.SetStateOnHurt.orig_SetFrozen>()(this, duration);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void orig_SetFrozen(float duration)
        {
            if (!canBeFrozen) return;
            frozenTimer = Mathf.Max(frozenTimer, duration);
        }

        /// <summary>
        /// Only stunTimer changes; the game's SetStun switches the body's state machine to a stun
        /// state instead.
        /// </summary>
        public void SetStun(float duration)
        {
            if (!canBeStunned) return;
            stunTimer = Mathf.Max(stunTimer, duration);
        }

        public void Cleanse()
        {
            frozenTimer = 0f;
            stunTimer = 0f;
        }

        void FixedUpdate()
        {
            if (frozenTimer > 0f) frozenTimer = Mathf.Max(0f, frozenTimer - Time.fixedDeltaTime);
            if (stunTimer > 0f) stunTimer = Mathf.Max(0f, stunTimer - Time.fixedDeltaTime);
        }
    }
}

namespace On.RoR2
{
    public static class GlobalEventManager
    {
        public delegate void orig_ProcessHitEnemy(global::RoR2.GlobalEventManager self, global::RoR2.DamageInfo damageInfo, global::UnityEngine.GameObject victim);
        public delegate void hook_ProcessHitEnemy(orig_ProcessHitEnemy orig, global::RoR2.GlobalEventManager self, global::RoR2.DamageInfo damageInfo, global::UnityEngine.GameObject victim);
        public static event hook_ProcessHitEnemy ProcessHitEnemy { add => StandIn.Hooks.Add<orig_ProcessHitEnemy>(value); remove => StandIn.Hooks.Remove<orig_ProcessHitEnemy>(value); }
    }

    public static class SetStateOnHurt
    {
        public delegate void orig_SetFrozen(global::RoR2.SetStateOnHurt self, float duration);
        public delegate void hook_SetFrozen(orig_SetFrozen orig, global::RoR2.SetStateOnHurt self, float duration);
        public static event hook_SetFrozen SetFrozen { add => StandIn.Hooks.Add<orig_SetFrozen>(value); remove => StandIn.Hooks.Remove<orig_SetFrozen>(value); }
    }
}

namespace IL.RoR2
{
    public static class GlobalEventManager
    {
        public static event MonoMod.Cil.ILContext.Manipulator ProcessHitEnemy { add => StandIn.ILHooks.Add<global::On.RoR2.GlobalEventManager.orig_ProcessHitEnemy>(value); remove => StandIn.ILHooks.Remove<global::On.RoR2.GlobalEventManager.orig_ProcessHitEnemy>(value); }
    }
}
