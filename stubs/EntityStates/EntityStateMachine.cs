// Stand-in for RoR2.EntityStateMachine, RoR2.SerializableEntityStateType and RoR2.EntityStateCatalog:
// a component that holds one entity state at a time and runs its OnEnter, FixedUpdate, Update and
// OnExit as the world ticks. A state set with SetNextState takes over on the machine's next FixedUpdate.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using UnityEngine;

namespace RoR2
{
    [Serializable]
    public struct SerializableEntityStateType
    {
        public string typeName;
        public SerializableEntityStateType(Type stateType) { typeName = stateType?.AssemblyQualifiedName ?? ""; }
        public SerializableEntityStateType(string typeName) { this.typeName = typeName ?? ""; }
        public Type stateType
        {
            get => string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);
            set => typeName = value?.AssemblyQualifiedName ?? "";
        }
    }

    public static class EntityStateCatalog
    {
        static readonly List<Type> stateTypes = new List<Type>();
        public static IReadOnlyList<Type> allStateTypes => stateTypes;
        public static void Register(Type stateType) { if (stateType != null && !stateTypes.Contains(stateType)) stateTypes.Add(stateType); }
        /// <summary>
        /// This stub only constructs the state; the game's catalog also applies the field values
        /// configured for that state type.
        /// </summary>
        public static EntityState InstantiateState(Type stateType)
            => stateType != null && typeof(EntityState).IsAssignableFrom(stateType) ? (EntityState)Activator.CreateInstance(stateType) : null;
        public static EntityState InstantiateState(SerializableEntityStateType stateType) => InstantiateState(stateType.stateType);
    }

    public class EntityStateMachine : MonoBehaviour
    {
        /// <summary>The components of the machine's object that its states read.</summary>
        public struct CommonComponentLocator
        {
            public CharacterBody characterBody;
            public CharacterMotor characterMotor;
            public CharacterDirection characterDirection;
            public InputBankTest inputBank;
            public HealthComponent healthComponent;
            public SkillLocator skillLocator;
            public TeamComponent teamComponent;
            public ModelLocator modelLocator;
            public CameraTargetParams cameraTargetParams;

            public CommonComponentLocator(GameObject gameObject)
            {
                characterBody = gameObject.GetComponent<CharacterBody>();
                characterMotor = gameObject.GetComponent<CharacterMotor>();
                characterDirection = gameObject.GetComponent<CharacterDirection>();
                inputBank = gameObject.GetComponent<InputBankTest>();
                healthComponent = gameObject.GetComponent<HealthComponent>();
                skillLocator = gameObject.GetComponent<SkillLocator>();
                teamComponent = gameObject.GetComponent<TeamComponent>();
                modelLocator = gameObject.GetComponent<ModelLocator>();
                cameraTargetParams = gameObject.GetComponent<CameraTargetParams>();
            }
        }

        public string customName = "";
        public SerializableEntityStateType initialStateType = new SerializableEntityStateType(typeof(Uninitialized));
        public SerializableEntityStateType mainStateType = new SerializableEntityStateType(typeof(Idle));
        public EntityState state { get; private set; }
        public EntityState nextState;
        public CommonComponentLocator commonComponents;

        void Awake()
        {
            commonComponents = new CommonComponentLocator(gameObject);
            nextState = null;
            state = new Uninitialized { outer = this };
        }

        void Start()
        {
            if (nextState == null && (state == null || state is Uninitialized))
            {
                EntityState initial = EntityStateCatalog.InstantiateState(initialStateType);
                if (initial != null && !(initial is Uninitialized)) SetState(initial);
            }
        }

        /// <summary>Ends the current state and enters the new one now.</summary>
        public void SetState(EntityState newState)
        {
            if (newState == null) return;
            nextState = null;
            state?.OnExit();
            commonComponents = new CommonComponentLocator(gameObject);
            newState.outer = this;
            newState.fixedAge = 0f;
            newState.age = 0f;
            state = newState;
            newState.OnEnter();
        }

        /// <summary>The state to enter on the machine's next FixedUpdate.</summary>
        public void SetNextState(EntityState newNextState)
        {
            if (newNextState != null) newNextState.outer = this;
            nextState = newNextState;
        }

        public void SetNextStateToMain() => SetNextState(EntityStateCatalog.InstantiateState(mainStateType) ?? new Idle());

        /// <summary>Sets the next state if the current one lets that priority interrupt it.</summary>
        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (state != null && state.GetMinimumInterruptPriority() > interruptPriority) return false;
            SetNextState(newNextState);
            return true;
        }

        public bool CanInterruptState(InterruptPriority interruptPriority) => state == null || state.GetMinimumInterruptPriority() <= interruptPriority;
        public bool IsInMainState() => state != null && state.GetType() == mainStateType.stateType;

        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        void Update()
        {
            state?.Update();
        }

        void OnDestroy()
        {
            state?.OnExit();
            state = null;
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
            => gameObject ? gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName) : null;
    }
}
