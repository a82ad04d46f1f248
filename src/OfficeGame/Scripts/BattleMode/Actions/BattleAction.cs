/*
 * Base for battle actions: a subclass builds its per-use data in MountAndGetFrames, advances it in
 * Tick and closes it in Finish. The battleTimeline field stays null until SetBattleTimeline is
 * called.
 */
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Timeline;

namespace Code.OfficeGame.BattleMode.Actions
{
    public abstract class BattleAction
    {
        public abstract BattleActionType ActionType { get; }
        public abstract DeciderType DeciderType { get; }
        protected BattleTimeline battleTimeline;
        public abstract void Tick(float tickDelta, 
            EntityProperties entity, BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData);
        /// <summary>
        /// Returns the data object that the caller passes back into Tick and Finish, with
        /// TotalFrames giving the action's length.
        /// </summary>
        public abstract BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result);
        public abstract void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result);
        public void SetBattleTimeline(BattleTimeline battleTimeline) => this.battleTimeline = battleTimeline;
    }
}
