/*
 * Loads one config asset through Addressables and keeps the handle so Dispose can release it. The
 * asset reference comes from the IConfigLocator in the root Reflex container. Repeat calls to
 * LoadConfig reuse the existing handle.
 */
using System;
using Code.Infrastructure.Configs;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Reflex.Core;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Code.Infrastructure.Utils
{
    public class SingleConfig<TConfig>: IDisposable where TConfig : ScriptableObject
    {
        private AsyncOperationHandle<TConfig> _configHandle;
        
        /// <summary>
        /// Returns default until the load has completed, so reading Config early gives null instead
        /// of a partial result.
        /// </summary>
        public TConfig Config => _configHandle.IsDone ? _configHandle.Result : default(TConfig);
        
        public async UniTask<TConfig> LoadConfig()
        {
            // Once a handle exists, it is reused, so only one load is started for each instance.
            if (_configHandle.IsValid())
                return _configHandle.Result;

            var configLocator = Container.RootContainer.Resolve<IConfigLocator>();
            var config = configLocator.TryGetConfigAssetReference<TConfig>();
            _configHandle = Addressables.LoadAssetAsync<TConfig>(config);
            await _configHandle;
            return _configHandle.Result;
        }
        
        public void Dispose()
        {
            if (_configHandle.IsValid())
                _configHandle.Release();
        }
    }
}
