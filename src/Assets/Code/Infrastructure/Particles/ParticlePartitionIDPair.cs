/*
 * Identifies one particle system by its partition and its index in that partition's loaded list.
 */
namespace Code.Infrastructure.Particles
{
    public readonly struct ParticlePartitionIDPair
    {
        public readonly ParticlePartition Partition;
        public readonly int Id;

        public ParticlePartitionIDPair(ParticlePartition partition, int id)
        {
            Partition = partition;
            Id = id;
        }
    }
}
