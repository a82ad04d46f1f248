/*
 * Loads a partition's particle systems, emits bursts from one of them picked by partition and id,
 * and later releases the partition.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Infrastructure.Particles
{
    public interface IParticleService
    {
        UniTask LoadParticleSystems(ParticlePartition partition);
        void EmitOneShot(ParticlePartitionIDPair particle, int count, Vector3 position, Quaternion rotation);
        void ReleaseParticles(ParticlePartition partition);
    }
}
