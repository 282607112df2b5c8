// Stand-in for UnityEngine.AddressableAssets and its handles: Addressables.LoadAssetAsync answers at once
// from the stand-in's catalogue (StandIn.Catalogue.Load); an unknown key gives a failed handle whose
// result is null.
using System;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// Loads finish synchronously here: the handle is done on return and Completed handlers run
        /// at once, unlike Addressables, where loading is asynchronous.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
            => new AsyncOperationHandle<TObject>(Convert<TObject>(key == null ? null : StandIn.Catalogue.Load(key.ToString())));
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(AssetReference reference) => LoadAssetAsync<TObject>(reference.RuntimeKey);
        /// <summary>
        /// Release does nothing here, unlike Addressables, which releases the handle's reference.
        /// </summary>
        public static void Release<TObject>(TObject obj) { }
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { }

        /// <summary>The asset as the asked type: a component's object, an object's component, a texture's sprite.</summary>
        static TObject Convert<TObject>(object asset)
        {
            switch (asset)
            {
                case null: return default;
                case TObject t: return t;
                case Component c when typeof(TObject) == typeof(GameObject): return (TObject)(object)c.gameObject;
                case GameObject g when typeof(Component).IsAssignableFrom(typeof(TObject)): return (TObject)(object)g.GetComponent(typeof(TObject));
                case Texture2D tex when typeof(TObject) == typeof(Sprite): return (TObject)(object)new Sprite { name = tex.name, texture = tex };
                default: return default;
            }
        }
    }

    public class AssetReference
    {
        public string AssetGUID;
        public AssetReference() { }
        public AssetReference(string guid) { AssetGUID = guid; }
        public virtual object RuntimeKey => AssetGUID;
        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(AssetGUID);
        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);
    }
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
        public AsyncOperationHandle<TObject> LoadAssetAsync() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);
    }
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>A finished load: Completed handlers run as soon as they are added.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        readonly TObject result;
        readonly bool found;
        public AsyncOperationHandle(TObject result) { this.result = result; found = result != null; }
        public TObject Result => result;
        public bool IsDone => true;
        /// <summary>
        /// IsValid is always true here, even for a default handle, unlike Addressables, where a
        /// default handle is invalid.
        /// </summary>
        public bool IsValid() => true;
        public float PercentComplete => 1f;
        public AsyncOperationStatus Status => found ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public Exception OperationException => found ? null : new Exception("No asset for this key in the stand-in's catalogue.");
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(result);
        public TObject WaitForCompletion() => result;
        public event Action<AsyncOperationHandle<TObject>> Completed { add => value?.Invoke(this); remove { } }
    }
}
