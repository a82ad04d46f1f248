/*
 * Config asset that links a VolumeId to an addressable Volume prefab and says whether the spawned
 * instance should survive scene loads.
 */
using Code.Infrastructure.Generators;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Code.Infrastructure.Volume
{
    [CreateAssetMenu(fileName = "VolumeSettings", menuName = "Configs/PostProcessing/VolumeSetting")]
    [Config("Configs/PostProcessing/VolumeSetting", true)]
    public class VolumeSettings: ScriptableObject
    {
        public AssetReference prefab;
        public VolumeId id;
        public bool doNotDestroyOnLoad;
    }
}
