/*
 * Two effect kinds: Attack and Defense.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public enum EffectType
    {
        Attack,
        Defense
    }
}
