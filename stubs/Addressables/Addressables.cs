// Stand-in for Unity's Addressables (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement): assets come from
// a catalog that the host fills (address, labels, asset); a key is an address or a label. Operations finish at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly Operation _operation;

        internal AsyncOperationHandle(TObject result, bool succeeded)
        {
            _operation = new Operation { Result = result, Succeeded = succeeded, Valid = true };
        }

        public TObject Result => _operation.Result;
        public bool IsDone => _operation != null;
        public AsyncOperationStatus Status => _operation.Succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public bool IsValid() => _operation is { Valid: true };
        public void Release() => AddressableAssets.Addressables.Release(this);
        internal void Invalidate() => _operation.Valid = false;

        private class Operation
        {
            public TObject Result;
            public bool Succeeded, Valid;
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.ResourceManagement.ResourceLocations;

    public class AssetReference
    {
        /// <summary>
        /// The string serves here as an address matched against catalog entries; the real
        /// AssetReference takes an asset GUID as its runtime key.
        /// </summary>
        public AssetReference(string address) { RuntimeKey = address; }
        public object RuntimeKey { get; }
    }

    public static class Addressables
    {
        private static readonly List<Entry> Catalog = new();

        public static int LoadedHandles { get; private set; }

        public static void AddAsset(string address, object asset, params string[] labels) =>
            Catalog.Add(new Entry(address, labels, asset));

        public static void ClearCatalog() => Catalog.Clear();

        private static IEnumerable<Entry> Find(object key) =>
            Catalog.Where(e => key is string k && (e.PrimaryKey == k || e.Labels.Contains(k)));

        private static AsyncOperationHandle<T> Handle<T>(T result, bool succeeded, object key)
        {
            if (!succeeded) Debug.LogError($"Addressables: no asset found for key '{key}'");
            LoadedHandles++;
            return new AsyncOperationHandle<T>(result, succeeded);
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key) =>
            Handle<IList<IResourceLocation>>(Find(key).ToList<IResourceLocation>(), true, key);

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var asset = Find(key).Select(e => e.Asset).OfType<TObject>().FirstOrDefault();
            return Handle(asset, asset != null, key);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var assets = Find(key).Select(e => e.Asset).OfType<TObject>().ToList();
            assets.ForEach(a => callback?.Invoke(a));
            return Handle<IList<TObject>>(assets, assets.Count > 0, key);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(AssetReference reference, Transform parent = null)
        {
            var prefab = Find(reference.RuntimeKey).Select(e => e.Asset).OfType<GameObject>().FirstOrDefault();
            return Handle(prefab == null ? null : Object.Instantiate(prefab, parent), prefab != null, reference.RuntimeKey);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            // Releasing an invalid or already released handle does nothing here, where the real
            // Addressables reports an error.
            if (!handle.IsValid()) return;
            handle.Invalidate();
            LoadedHandles--;
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            // Any object is destroyed and true returned here; the real call releases only
            // instances that Addressables created and returns false for others.
            Object.Destroy(instance);
            return true;
        }

        private record Entry(string PrimaryKey, string[] Labels, object Asset) : IResourceLocation;
    }
}
