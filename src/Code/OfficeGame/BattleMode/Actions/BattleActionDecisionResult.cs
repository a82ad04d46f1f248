using Code.OfficeGame.BattleMode.Actions.Deciders;

namespace Code.OfficeGame.BattleMode.Actions
{
    /// <summary>
    /// Base for an action decision, holding its action type and result code; GetSnapshot makes a
    /// shallow copy that keeps the runtime subclass.
    /// </summary>
    public abstract class BattleActionDecisionResult
    {
        public BattleActionType ActionType;
        public BattleActionDecisionResultCode ResultCode;

        public BattleActionDecisionResult GetSnapshot() => (BattleActionDecisionResult)MemberwiseClone();
    }
}
