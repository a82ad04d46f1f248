/*
 * Spawns post-processing Volume prefabs by VolumeId. At construction it gets the Addressables
 * label for VolumeSettings from the config locator. LoadConfigs must finish before LoadVolume,
 * because it fills the id-to-settings dictionary. LoadVolume instantiates the prefab through
 * Addressables, and ReleaseVolume hands the instance back. Dispose releases the batch of settings
 * assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Code.Infrastructure.Configs;
using Code.Infrastructure.Utils;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;

namespace Code.Infrastructure.Volume
{
    public class VolumeFactory : IDisposable, IVolumeFactory, IVolumeFactoryInitializer
    {
        private Dictionary<VolumeId, VolumeSettings> _configs;
        private UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<IList<VolumeSettings>>
            _configsHandle;
        private string _configsLabel;

        public VolumeFactory(IConfigLocator configLocator)
        {
            _configsLabel = configLocator.TryGetManyConfigAssetReferences<VolumeSettings>();
        }

        public async UniTask LoadConfigs()
        {
            bool labelExists = await AddressablesUtilities.CheckLabelExists(_configsLabel);
            // If the label matches no locations, the dictionary is left empty and no handle is
            // created, so any later LoadVolume throws KeyNotFoundException.
            if (!labelExists)
            {
                _configs = new Dictionary<VolumeId, VolumeSettings>();
                return;
            }
            _configsHandle = Addressables.LoadAssetsAsync<VolumeSettings>(_configsLabel, null);
            await _configsHandle.ToUniTask();
            // ToDictionary throws if two settings assets share the same id.
            _configs = _configsHandle.Result.ToDictionary(c => c.id);
        }

        public async UniTask<UnityEngine.Rendering.Volume> LoadVolume(VolumeId volumeId, Transform transform = null)
        {
            // Without a parent, the instance goes to the scene root; with one, it becomes that
            // transform's child.
            var handle = transform == null
                ? Addressables.InstantiateAsync(_configs[volumeId].prefab)
                : Addressables.InstantiateAsync(_configs[volumeId].prefab, transform);
            UnityEngine.Rendering.Volume volume = (await handle.ToUniTask()).GetComponent<UnityEngine.Rendering.Volume>();
            // The flag is read from the asset, so persistence across scene loads is fixed per
            // VolumeId.
            if (_configs[volumeId].doNotDestroyOnLoad)
                UnityEngine.Object.DontDestroyOnLoad(volume.gameObject);
            return volume;
        }

        public void ReleaseVolume(UnityEngine.Rendering.Volume volume)
        {
            // Instances come from InstantiateAsync, so they are released through Addressables and
            // not by destroying them directly.
            Addressables.ReleaseInstance(volume.gameObject);
        }

        public void Dispose()
        {
            if (_configsHandle.IsValid())
                Addressables.Release(_configsHandle);
        }
    }
}
