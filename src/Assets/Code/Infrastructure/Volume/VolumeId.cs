/*
 * Volume ids; GameWorld registers its battle volume settings under Battle.
 */
namespace Code.Infrastructure.Volume
{
    public enum VolumeId
    {
        Default,
        Battle
    }
}
