/*
 * Base class for effects of type Defense, applied with a read-only damage value.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public abstract class DefenseEffect : Effect
    {
        public override EffectType Type => EffectType.Defense;
        public abstract void Apply(in int damage);
    }
}
