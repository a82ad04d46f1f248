/*
 * Checks whether an Addressables key or label resolves to at least one resource location, without
 * loading any assets.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace Code.Infrastructure.Utils
{
    public static class AddressablesUtilities
    {
        public static async UniTask<bool> CheckLabelExists(string labelName)
        {
            // A null key returns false before any Addressables operation starts, so there is no
            // handle to release.
            if (labelName == null) return false;
            var handle = Addressables.LoadResourceLocationsAsync(labelName);
            await handle.ToUniTask();

            if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                if (handle.Result.Count > 0)
                {
                    Addressables.Release(handle);
                    return true;
                }
            }

            // The handle is released on both failure paths (a failed lookup or zero locations), so
            // no branch leaves it held.
            Addressables.Release(handle);
            return false;
        }
    }
}
