/*
 * Settles a battle action decision at once: GetDecision waits one player-loop frame and returns a
 * result marked Decided, while mounting and unmounting do nothing, so no input or marker state is
 * involved.
 */
using Cysharp.Threading.Tasks;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class AsIsBattleActionDecider : BattleActionDecider
    {
        public override DeciderType DeciderType => DeciderType.AsIs;

        public override async UniTask<BattleActionDecisionResult> GetDecision()
        {
            await UniTask.Yield();
            
            var result = new AsIsBattleActionDeciderResult();
            result.ResultCode = BattleActionDecisionResultCode.Decided;
            return result;
        }

        public override void UnmountDecider()
        {
        }

        public override void MountDecider(EntityProperties entityProperties)
        {
        }
    }
}
