/*
 * An action that does nothing: it uses the AsIs decider, mounting yields a fresh
 * NoneBattleActionData, and Tick and Finish change nothing.
 */
using Code.OfficeGame.BattleMode.Actions.Deciders;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionNone : BattleAction
    {
        public override BattleActionType ActionType => BattleActionType.None;
        public override DeciderType DeciderType => DeciderType.AsIs;

        /// <summary>
        /// Each mount returns a new data object, so no state is shared between uses.
        /// </summary>
        public override BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result) =>
            new NoneBattleActionData();

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result)
        {
        }
    }
}
