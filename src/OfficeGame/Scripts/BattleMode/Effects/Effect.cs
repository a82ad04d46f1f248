/*
 * Root effect type. Each subclass reports which EffectType it belongs to.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public abstract class Effect
    {
        public abstract EffectType Type { get; }
    }
}
