// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): Unity's null rules, components on game objects, Instantiate copying a hierarchy,
// and the message methods (Awake, OnEnable, Start, FixedUpdate, Update, OnDestroy) that StandIn.World runs;
// hiding or showing a destroyed game object throws, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal static int NewId() => ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;

        /// <summary>False for a destroyed object, and for a component that is on no game object.</summary>
        internal virtual bool IsAlive => !destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && o.IsAlive;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t <= 0f) StandIn.World.DestroyLater(obj);
            else StandIn.World.DestroyAt(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (obj) obj.DestroyNow(); }
        /// <summary>
        /// DontDestroyOnLoad has an empty body in this stub, while Unity keeps the object alive
        /// across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() => destroyed = true;
        internal void DestroyNowInternal() => DestroyNow();

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent);
        /// <summary>
        /// worldPositionStays is ignored in this stub, so the copy always keeps its local position
        /// under parent, while Unity keeps the world position when the flag is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Copy(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Copy(original, null);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Instantiate(original, position, rotation);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            t?.SetParent(parent, true);
            return copy;
        }
        public static Object Instantiate(Object original) => Copy(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Instantiate<Object>(original, position, rotation);

        static Object Copy(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return GameObject.CopyHierarchy(go, parent, true);
            if (original is Component c) return GameObject.CopyHierarchy(c.gameObject, parent, true).GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
            // Objects that are neither game objects nor components get a shallow copy in this
            // stub, so arrays and lists stay shared with the original, while Unity copies their
            // serialized fields.
            var copy = (Object)original.MemberwiseClone();
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            copy.instanceId = NewId();
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only components are found in this stub, including those on inactive game objects, while
        /// Unity skips inactive objects and also finds other object types such as game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
            => StandIn.World.Live.SelectMany(g => g.GetComponents<Component>()).OfType<T>().Where(o => o).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T o = (T)Activator.CreateInstance(typeof(T), true);
            StandIn.Messages.Send(o, "Awake");
            return o;
        }
        /// <summary>
        /// Unlike the generic overload, this one sends no Awake in this stub, while Unity runs
        /// Awake for both.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public string tag { get => owner?.tag; set { if (owner != null) owner.tag = value; } }
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        internal override bool IsAlive => !destroyed && owner != null && !owner.destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => owner.GetComponents(results);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public bool CompareTag(string t) => owner.tag == t;
        /// <summary>
        /// Sends only to this component in this stub, while Unity's SendMessage reaches every
        /// MonoBehaviour on the game object.
        /// </summary>
        public void SendMessage(string methodName) => StandIn.Messages.Send(this, methodName);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole game object in this stub, while Unity
            // refuses with an error and leaves both in place.
            if (this is Transform) { owner?.DestroyNow(); return; }
            if (this is Behaviour b && b.enabled && owner != null && owner.activeInHierarchy) StandIn.Messages.Send(this, "OnDisable");
            StandIn.Messages.Send(this, "OnDestroy");
            destroyed = true;
            owner?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (owner != null && owner.activeInHierarchy && owner.awakened) StandIn.Messages.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && owner != null && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => StandIn.World.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => StandIn.World.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => StandIn.World.StopCoroutine(routine);
        public void StopAllCoroutines() => StandIn.World.StopAllCoroutines(this);
        /// <summary>
        /// Invoke runs as a coroutine in this stub, so StopAllCoroutines also cancels it, which
        /// Unity's does not, and CancelInvoke below stops every coroutine, while Unity's cancels
        /// only pending Invoke calls.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));
        public void CancelInvoke() => StopAllCoroutines();
        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            StandIn.Messages.Send(this, methodName);
        }
        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>Thrown when a destroyed object is used.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool awakened;
        /// <summary>Templates (prefabs, assets) are not ticked; their instances are.</summary>
        internal bool isTemplate;
        bool active = true;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Add(new Transform(), false);
            awakened = true;
            StandIn.World.Register(this);
            foreach (Type t in components) AddComponent(t);
        }
        GameObject(bool template) { isTemplate = template; }

        /// <summary>A template game object: a prefab or asset, never ticked.</summary>
        public static GameObject CreateTemplate(string name)
        {
            var go = new GameObject(true) { name = name };
            go.Add(new Transform(), false);
            go.awakened = true;
            return go;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isTemplateObject => isTemplate || (transform.parent != null && transform.root.gameObject.isTemplate);
        public Scene scene => default;
        public void SetActive(bool value)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (active == value) return;
            active = value;
            // Only this object's own enabled behaviours get OnEnable or OnDisable here, even under
            // an inactive parent, while Unity also notifies active children and sends nothing when
            // activeInHierarchy does not change.
            foreach (Behaviour b in components.OfType<Behaviour>().Where(b => b.enabled).ToList())
                StandIn.Messages.Send(b, value ? "OnEnable" : "OnDisable");
        }

        internal Component Add(Component c, bool sendMessages)
        {
            c.owner = this;
            components.Add(c);
            if (sendMessages)
            {
                StandIn.Messages.Send(c, "Awake");
                if (c is Behaviour b && b.enabled && activeInHierarchy) StandIn.Messages.Send(c, "OnEnable");
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            return Add(c, awakened);
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren<Component>(false).Where(type.IsInstanceOfType).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => Hierarchy().Where(g => includeInactive || g.activeInHierarchy || g.isTemplateObject).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(true)); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        /// <summary>
        /// Inactive parents are searched too in this stub, while Unity's overload without
        /// includeInactive skips components on inactive game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public bool CompareTag(string t) => tag == t;
        public void SendMessage(string methodName) { foreach (var c in components.ToList()) StandIn.Messages.Send(c, methodName); }

        /// <summary>This object and every object below it, parents first.</summary>
        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Hierarchy()) yield return g;
        }

        public static GameObject Find(string name) => StandIn.World.Live.FirstOrDefault(g => g.name == name);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (Component c in components.Skip(1).Reverse().ToList()) c.DestroyNow();
            transform.SetParent(null);
            destroyed = true;
            components[0].destroyed = true;
            StandIn.World.Unregister(this);
        }

        /// <summary>
        /// Copies a hierarchy: each component field by field, with references to objects inside the
        /// copied hierarchy pointed at their copies. The copy is a live instance unless template is set.
        /// </summary>
        internal static GameObject CopyHierarchy(GameObject original, Transform parent, bool live)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyShell(original, map);
            foreach (GameObject g in root.Hierarchy()) g.isTemplate = !live && g == root;
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, false);
            if (live)
            {
                foreach (GameObject g in root.Hierarchy().ToList())
                {
                    StandIn.World.Register(g);
                    g.awakened = true;
                }
                foreach (GameObject g in root.Hierarchy().ToList())
                    foreach (Component c in g.components.ToList())
                    {
                        StandIn.Messages.Send(c, "Awake");
                        if (c is Behaviour b && b.enabled && g.activeInHierarchy) StandIn.Messages.Send(c, "OnEnable");
                    }
            }
            return root;
        }

        static GameObject CopyShell(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(false) { name = original.name + (map.Count == 0 ? "(Clone)" : ""), layer = original.layer, tag = original.tag, active = original.active };
            map[original] = copy;
            Transform t = (Transform)original.transform.MemberwiseCloneComponent();
            t.children = new List<Transform>();
            t.parentTransform = null;
            copy.Add(t, false);
            map[original.transform] = t;
            foreach (Component c in original.components.Skip(1).Where(c => !c.destroyed))
            {
                Component cc = c.MemberwiseCloneComponent();
                map[c] = cc;
                copy.Add(cc, false);
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyShell(child.gameObject, map);
                childCopy.transform.parentTransform = t;
                t.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            // Only fields pointing into the copied hierarchy, UnityEvents, arrays and List<T> get
            // new values; any other reference, such as a nested serializable class, stays shared
            // with the original, while Unity copies it. A UnityEvent becomes an empty one, losing
            // the listeners Unity would keep.
            for (Type type = src.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    if (v == null) continue;
                    if (map.TryGetValue(v, out object mapped)) f.SetValue(dst, mapped);
                    else if (v is Events.UnityEventBase) f.SetValue(dst, Activator.CreateInstance(v.GetType(), true));
                    else if (v is Array a)
                    {
                        // Arrays are serialized with the object: each copy gets its own, of values too.
                        var na = (Array)a.Clone();
                        Type et = a.GetType().GetElementType();
                        if (et.IsClass)
                            for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is object e && map.TryGetValue(e, out object m)) na.SetValue(m, i);
                        // Structs (such as name and transform pairs) have their references pointed at the copies too.
                        if (et.IsValueType && !et.IsPrimitive && !et.IsEnum)
                            for (int i = 0; i < na.Length; i++)
                            {
                                object e = na.GetValue(i);
                                foreach (FieldInfo ef in et.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                                    if (ef.GetValue(e) is object fv && map.TryGetValue(fv, out object m)) ef.SetValue(e, m);
                                na.SetValue(e, i);
                            }
                        f.SetValue(dst, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) nl.Add(e != null && map.TryGetValue(e, out object m) ? m : e);
                        f.SetValue(dst, nl);
                    }
                }
        }
    }

    public static class ComponentCopyExtensions
    {
        internal static Component MemberwiseCloneComponent(this Component c)
        {
            var copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
            copy.owner = null;
            copy.instanceId = Object.NewId();
            return copy;
        }
    }

    public struct Scene
    {
        public string name => StandIn.World.sceneName;
        /// <summary>
        /// IsValid is always true in this stub, even for the default Scene that every game object
        /// returns, while Unity reports false for a default Scene.
        /// </summary>
        public bool IsValid() => true;
    }
}
