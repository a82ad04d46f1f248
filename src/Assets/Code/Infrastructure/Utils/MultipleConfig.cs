/*
 * Loads every asset of one config type as a single Addressables batch and keeps the handle until
 * Dispose releases it. The label comes from the IConfigLocator in the root Reflex container.
 * Configs reads the handle's result directly, so it is only meaningful once LoadConfigs has
 * finished.
 */
using System;
using System.Collections.Generic;
using Code.Infrastructure.Configs;
using Cysharp.Threading.Tasks;
using Reflex.Core;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine;

namespace Code.Infrastructure.Utils
{
    public class MultipleConfig<TConfig> : IDisposable where TConfig : ScriptableObject
    {
        private AsyncOperationHandle<IList<TConfig>> _configsHandle;

        public IList<TConfig> Configs => _configsHandle.Result;
        
        public async UniTask<IList<TConfig>> LoadConfigs()
        {
            // A handle that is already valid means the batch was loaded before, so the cached list
            // is returned and no second load starts.
            if (_configsHandle.IsValid())
                return _configsHandle.Result;

            var configLocator = Container.RootContainer.Resolve<IConfigLocator>();
            string label = configLocator.TryGetManyConfigAssetReferences<TConfig>();
            _configsHandle = Addressables.LoadAssetsAsync<TConfig>(label, null);
            await _configsHandle;
            return _configsHandle.Result;
        }

        public void Dispose()
        {
            if (_configsHandle.IsValid())
                _configsHandle.Release();
        }
    }
}
