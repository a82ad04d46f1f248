/*
 * Base class for effects of type Attack, applied with a read-only damage value.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public abstract class AttackEffect : Effect
    {
        public override EffectType Type => EffectType.Attack;
        public abstract void Apply(in int damage);
    }
}
