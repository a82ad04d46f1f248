/*
 * An action that only waits. Its parameters come from the one BattleActionParameters asset for
 * Wait, mounting copies TotalFrames into fresh data, and each Tick counts one frame until the
 * count reaches TotalFrames.
 */
using System.Linq;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Deciders;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionWait : BattleAction
    {
        private readonly BattleActionParameters _parameters;

        public BattleActionWait(MultipleConfig<BattleActionParameters> parameters)
        {
            // Single throws if there is no Wait asset or more than one, which makes construction
            // fail.
            _parameters = parameters.Configs.Single(x => x.ActionType == ActionType);
        }

        public override BattleActionType ActionType => BattleActionType.Wait;
        public override DeciderType DeciderType => DeciderType.AsIs;

        public override BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result) =>
            new WaitBattleActionData { TotalFrames = _parameters.TotalFrames };

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            var data = (WaitBattleActionData)battleActionData;
            data.StartedWaiting = true;
            // Counts ticks, not tickDelta time: TotalFrames 3 finishes on the third Tick, and
            // TotalFrames 0 finishes on the first Tick, since 1 >= 0.
            data.WaitFrames++;
            if (data.WaitFrames >= data.TotalFrames)
                data.Finished = true;
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result)
        {
        }
    }
}
