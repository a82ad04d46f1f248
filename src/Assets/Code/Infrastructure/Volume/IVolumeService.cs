/*
 * Declares loading a volume by VolumeId asynchronously and removing it by the same id.
 */
using Cysharp.Threading.Tasks;

namespace Code.Infrastructure.Volume
{
    public interface IVolumeService
    {
        UniTask LoadVolume(VolumeId volumeId);
        void RemoveVolume(VolumeId volumeId);
    }
}
