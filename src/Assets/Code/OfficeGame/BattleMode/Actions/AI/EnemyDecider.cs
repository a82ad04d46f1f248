/*
 * Base type for enemy AI: it asynchronously picks a battle action and its frame data for one
 * entity from the available actions, and reports which decider type it is.
 */
using System.Threading;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Cysharp.Threading.Tasks;

namespace Code.OfficeGame.BattleMode.Actions.AI
{
    public abstract class EnemyDecider
    {
        public abstract UniTask<(BattleActionDecisionResult, BattleActionData)> DecideEnemy(CancellationToken ctx, EntityProperties entity,
            System.Collections.Generic.Dictionary<BattleActionType, BattleAction> battleActions);

        public abstract EnemyDeciderTypes EnemyDeciderType { get; }
    }
}
