/*
 * Three decision states: still deciding, decided, or decision cancelled.
 */
namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public enum BattleActionDecisionResultCode
    {
        Deciding,
        Decided,
        CancelDecision
    }
}
