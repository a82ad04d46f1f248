/*
 * Action kinds; None is the default value, and every other kind has a config in GameWorld.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public enum BattleActionType
    {
        None,
        Move,
        Wait,
        PlayerAttackMMA,
        Stugger
    }
}
