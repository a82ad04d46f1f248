/*
 * Decider kinds; BattleActionNone and BattleActionWait use AsIs.
 */
namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public enum DeciderType
    {
        Position,
        Rotation,
        AsIs
    }
}
