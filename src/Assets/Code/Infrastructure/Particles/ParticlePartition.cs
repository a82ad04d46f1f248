/*
 * Particle groups; each name is also the Addressables key loaded.
 */
namespace Code.Infrastructure.Particles
{
    public enum ParticlePartition
    {
        HitParticles
    }
}
