/*
 * Team values; GameWorld puts Player on Good and Frank on ChaoticEvil.
 */
namespace Code.Game.OfficeGame.Entities
{
    public enum EntityTeam
    {
        Good,
        ChaoticEvil,
        Neutral
    }
}
