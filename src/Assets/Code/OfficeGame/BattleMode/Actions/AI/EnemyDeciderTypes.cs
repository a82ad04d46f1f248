/*
 * Enemy decider kinds; FrankAttack is the only one, and GameWorld gives it to every fighter.
 */
namespace Code.OfficeGame.BattleMode.Actions.AI
{
    public enum EnemyDeciderTypes
    {
        FrankAttack
    }
}
