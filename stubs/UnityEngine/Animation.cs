// Stand-in for UnityEngine.Animator: its speed, parameters and the state last played on each layer are
// held; no animation runs. Animator.StringToHash gives the same id for the same name.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash, shortNameHash;
        public float normalizedTime, length, speed;
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash || Animator.StringToHash(name) == fullPathHash;
        /// <summary>
        /// IsTag always gives false here, while Unity compares the state's tag.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool applyRootMotion;
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<int, object> parameters = new Dictionary<int, object>();
        Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        Dictionary<int, int> layerStates = new Dictionary<int, int>();
        Animator tablesOwner;

        /// <summary>A stable hash: the same string always gives the same id.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        /// <summary>A copied animator (Instantiate) gets its own tables.</summary>
        void OwnTables()
        {
            if (ReferenceEquals(tablesOwner, this)) return;
            parameters = new Dictionary<int, object>(parameters);
            layerWeights = new Dictionary<int, float>(layerWeights);
            layerStates = new Dictionary<int, int>(layerStates);
            tablesOwner = this;
        }
        T Get<T>(int id) { OwnTables(); return parameters.TryGetValue(id, out object v) && v is T t ? t : default; }
        void Set(int id, object value) { OwnTables(); parameters[id] = value; }

        public void SetFloat(string name, float value) => Set(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, value);
        /// <summary>
        /// The damped overload sets the value at once and ignores dampTime and deltaTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => Set(StringToHash(name), value);
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetBool(string name, bool value) => Set(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, value);
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, value);
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetTrigger(string name) => Set(StringToHash(name), true);
        public void SetTrigger(int id) => Set(id, true);
        public void ResetTrigger(string name) => Set(StringToHash(name), false);
        public void ResetTrigger(int id) => Set(id, false);

        public int layerCount => 1 + layerWeights.Count;
        /// <summary>
        /// Returns the name's hash masked to 0–15, not Unity's index of the named layer or -1 when
        /// no layer matches.
        /// </summary>
        public int GetLayerIndex(string layerName) => StringToHash(layerName) & 0xF;
        public string GetLayerName(int layerIndex) => "Layer" + layerIndex;
        public void SetLayerWeight(int layerIndex, float weight) { OwnTables(); layerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { OwnTables(); return layerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f; }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { OwnTables(); layerStates[System.Math.Max(layer, 0)] = stateNameHash; }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName, layer);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = 0f) => Play(stateNameHash, layer);
        /// <summary>
        /// CrossFade and PlayInFixedTime jump straight to the state here, ignoring durations and
        /// offsets, so IsInTransition always gives false.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateName, layer);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateHashName, layer);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateHashName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            OwnTables();
            int hash = layerStates.TryGetValue(layerIndex, out int h) ? h : 0;
            return new AnimatorStateInfo { shortNameHash = hash, fullPathHash = hash, speed = speed, length = 1f };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Update does nothing here, while Unity evaluates the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        public void Rebind() { OwnTables(); parameters.Clear(); layerStates.Clear(); }
    }

    public class RuntimeAnimatorController : Object { }
}
