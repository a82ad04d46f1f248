/*
 * Declares async loading of a post-processing Volume by VolumeId, optionally under a transform,
 * and the release of a loaded one.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Infrastructure.Volume
{
    public interface IVolumeFactory
    {
        UniTask<UnityEngine.Rendering.Volume> LoadVolume(VolumeId volumeId, Transform transform = null);
        void ReleaseVolume(UnityEngine.Rendering.Volume volume);
    }
}
