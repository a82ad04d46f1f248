/*
 * Declares a single awaitable LoadConfigs call for the volume factory side.
 */
using Cysharp.Threading.Tasks;

namespace Code.Infrastructure.Volume
{
    public interface IVolumeFactoryInitializer
    {
        UniTask LoadConfigs();
    }
}
