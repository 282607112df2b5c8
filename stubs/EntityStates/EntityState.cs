// Stand-in for the game's entity-state base classes (EntityStates.EntityState, BaseState, the plain
// main/idle states) and InterruptPriority: a state reads its machine's object and that object's common
// components; its base FixedUpdate advances fixedAge, its base Update advances age.
using RoR2;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority { Any = 0, Skill = 1, PrioritySkill = 2, Pain = 3, Stun = 4, Frozen = 5, Vehicle = 6, Death = 7 }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge { get; set; }
        public float age { get; set; }

        public GameObject gameObject => outer ? outer.gameObject : null;
        public Transform transform => outer ? outer.transform : null;
        /// <summary>The host is the one peer, so it has authority over every object.</summary>
        public bool isAuthority => true;

        public CharacterBody characterBody => outer ? outer.commonComponents.characterBody : null;
        public CharacterMotor characterMotor => outer ? outer.commonComponents.characterMotor : null;
        public CharacterDirection characterDirection => outer ? outer.commonComponents.characterDirection : null;
        public InputBankTest inputBank => outer ? outer.commonComponents.inputBank : null;
        public HealthComponent healthComponent => outer ? outer.commonComponents.healthComponent : null;
        public SkillLocator skillLocator => outer ? outer.commonComponents.skillLocator : null;
        public TeamComponent teamComponent => outer ? outer.commonComponents.teamComponent : null;
        public ModelLocator modelLocator => outer ? outer.commonComponents.modelLocator : null;
        public CameraTargetParams cameraTargetParams => outer ? outer.commonComponents.cameraTargetParams : null;

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() { fixedAge += GetDeltaTime(); }
        public virtual void Update() { age += Time.deltaTime; }
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        public float GetDeltaTime() => Time.fixedDeltaTime;

        public static void Destroy(Object obj) => Object.Destroy(obj);

        public Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;
        public Animator GetModelAnimator() { Transform model = GetModelTransform(); return model ? model.GetComponent<Animator>() : null; }
        public AimAnimator GetAimAnimator() { Transform model = GetModelTransform(); return model ? model.GetComponent<AimAnimator>() : null; }
        public ChildLocator GetModelChildLocator() { Transform model = GetModelTransform(); return model ? model.GetComponent<ChildLocator>() : null; }
        public Transform FindModelChild(string childName) { ChildLocator locator = GetModelChildLocator(); return locator ? locator.FindChild(childName) : null; }
        public Ray GetAimRay()
        {
            if (inputBank) return new Ray(inputBank.aimOrigin, inputBank.aimDirection);
            return new Ray(transform.position, transform.forward);
        }

        /// <summary>The last animation a state asked its model for (no animation is played).</summary>
        public string lastAnimationLayer, lastAnimationState;
        public void PlayAnimation(string layerName, string animationStateName) { lastAnimationLayer = layerName; lastAnimationState = animationStateName; }
        public void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) => PlayAnimation(layerName, animationStateName);
        public void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration) => PlayAnimation(layerName, animationStateName);
        public void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) => PlayAnimation(layerName, animationStateName);
    }

    public class BaseState : EntityState
    {
        public float attackSpeedStat = 1f;
        public float damageStat;
        public float critStat;
        public float moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterBody)
            {
                attackSpeedStat = characterBody.attackSpeed;
                damageStat = characterBody.damage;
                critStat = characterBody.crit;
                moveSpeedStat = characterBody.moveSpeed;
            }
        }

        public void StartAimMode(float duration = 2f) { if (characterBody) characterBody.SetAimTimer(duration); }
        public void StartAimMode(Ray aimRay, float duration = 2f) => StartAimMode(duration);

        /// <summary>A melee overlap from this body, hitting the model's hit box group of that name.</summary>
        public OverlapAttack InitMeleeOverlap(float damageCoefficient, GameObject hitEffectPrefab, Transform modelTransform, string hitboxGroupName)
        {
            return new OverlapAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = TeamComponent.GetObjectTeam(gameObject),
                damage = damageCoefficient * damageStat,
                hitEffectPrefab = hitEffectPrefab,
            };
        }
    }

    /// <summary>The state a machine holds before its first state.</summary>
    public class Uninitialized : EntityState { }

    /// <summary>A state that does nothing: the usual main state of objects without a body.</summary>
    public class Idle : EntityState { }

    /// <summary>The plain main state of a body: the machine holds it between skills.</summary>
    public class GenericCharacterMain : BaseState { }
}
