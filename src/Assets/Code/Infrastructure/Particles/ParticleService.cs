/*
 * Loads every prefab under a partition's Addressables key and instantiates each one as a particle
 * system that survives scene loads. The load handle and the instances are kept per partition.
 * EmitOneShot moves one chosen system and emits from it; ReleaseParticles destroys that
 * partition's instances and releases its handle.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Code.Infrastructure.Particles
{
    public class ParticleService : IParticleService
    {
        private readonly Dictionary<ParticlePartition, AsyncOperationHandle<IList<GameObject>>> _handles = new();
        private readonly Dictionary<ParticlePartition, List<ParticleSystem>> _particles = new();

        public async UniTask LoadParticleSystems(ParticlePartition partition)
        {
            // The handle is stored before the await, so a second call during loading returns at
            // once; until the first call finishes, _particles has no entry for the partition.
            if (_handles.ContainsKey(partition)) return;

            var handle = Addressables.LoadAssetsAsync<GameObject>(partition.ToString(), null);
            _handles[partition] = handle;
            var prefabs = await handle.ToUniTask();
            _particles[partition] = prefabs
                .Select(prefab => Object.Instantiate(prefab).GetComponent<ParticleSystem>())
                .ToList();
            foreach (var particle in _particles[partition])
                Object.DontDestroyOnLoad(particle);
        }

        public void EmitOneShot(ParticlePartitionIDPair particle, int count, Vector3 position, Quaternion rotation)
        {
            // Id is an index in load order. An unloaded partition throws KeyNotFoundException, and
            // an Id outside the list throws ArgumentOutOfRangeException.
            var system = _particles[particle.Partition][particle.Id];
            system.transform.SetPositionAndRotation(position, rotation);
            system.Emit(count);
        }

        public void ReleaseParticles(ParticlePartition partition)
        {
            // Releasing a partition that was never loaded does nothing.
            if (!_handles.Remove(partition, out var handle)) return;

            foreach (var particle in _particles[partition])
                Object.Destroy(particle.gameObject);
            _particles.Remove(partition);
            Addressables.Release(handle);
        }
    }
}
