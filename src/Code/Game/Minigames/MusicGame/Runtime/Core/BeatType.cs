/*
 * Names the two beat kinds, Tap and Hold, as enum values.
 */
namespace Code.Game.Minigames.MusicGame
{
    public enum BeatType
    {
        Tap,
        Hold
    }
}
