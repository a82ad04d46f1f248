/*
 * Loads rendering volumes through a factory and keeps each one keyed by its id, so it can later be
 * handed back to the factory for release.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Code.Infrastructure.Volume
{
    public class VolumeService : IVolumeService
    {
        private readonly IVolumeFactory _factory;
        private readonly Dictionary<VolumeId, UnityEngine.Rendering.Volume> _loadedVolumes
            = new Dictionary<VolumeId, UnityEngine.Rendering.Volume>();
        
        public VolumeService(IVolumeFactory factory)
        {
            _factory = factory;
        }


        public async UniTask LoadVolume(VolumeId volumeId)
        {
            UnityEngine.Rendering.Volume volume = await _factory.LoadVolume(volumeId);
            // Add throws on a duplicate id, so a volume must be removed before its id is loaded
            // again.
            _loadedVolumes.Add(volumeId, volume);
        }

        public void RemoveVolume(VolumeId volumeId)
        {
            // The indexer throws for an id that was never loaded.
            _factory.ReleaseVolume(_loadedVolumes[volumeId]);
            _loadedVolumes.Remove(volumeId);
        }
    }
}
