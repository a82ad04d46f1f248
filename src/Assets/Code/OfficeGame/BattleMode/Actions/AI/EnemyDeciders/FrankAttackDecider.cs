/*
 * Enemy decider that closes in on one stored player entity and then attacks. Each call compares
 * the enemy's distance to the player. If the player is farther than 1 unit, it returns a Move
 * decision toward the player. Otherwise it returns a PlayerAttackMMA decision that only turns to
 * face the player. In both cases, the chosen action's MountAndGetFrames builds the data returned
 * with the decision.
 */
using System.Threading;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.AI.EnemyDeciders
{
    public class FrankAttackDecider : EnemyDecider
    {
        private EntityProperties _player;

        public FrankAttackDecider(EntityProperties player)
        {
            _player = player;
        }

        public override async UniTask<(BattleActionDecisionResult, BattleActionData)> DecideEnemy(
            CancellationToken ctx,
            EntityProperties entity,
            System.Collections.Generic.Dictionary<BattleActionType, BattleAction> battleActions)
        {
            // Yields one frame first, so the decision is always asynchronous and positions are
            // read on the following frame.
            await UniTask.Yield();
            Vector3 entityPosition = entity.transform.position;
            Vector3 playerPosition = _player.transform.position;
            var enemyToPlayer = playerPosition - entityPosition;
            // The rotation faces the player on the horizontal up axis and is used by both
            // branches.
            var rotateToPlayer = Quaternion.LookRotation(playerPosition - entityPosition, Vector3.up);
            BattleActionDecisionResult decisionResult;
            BattleActionData actionData;
            if (enemyToPlayer.magnitude > 1.0f)
            {
                // Stops 0.5 units short of the player: from 3 units away, the target is 2.5 units
                // along the direction. The next decision then finds the player within 1 unit and
                // attacks.
                var positionToPlayer = entityPosition + enemyToPlayer.normalized * (enemyToPlayer.magnitude - 0.5f);
                decisionResult = new PositionBattleActionDeciderResult()
                {
                    ActionType = BattleActionType.Move,
                    Position = positionToPlayer,
                    Rotation = rotateToPlayer,
                    ResultCode = BattleActionDecisionResultCode.Decided
                };
                // Both dictionary lookups assume the action is present; a missing key throws
                // KeyNotFoundException.
                actionData = battleActions[BattleActionType.Move].MountAndGetFrames(entity, decisionResult);
            }
            else
            {
                // The attack branch carries no position, so the enemy attacks from where it stands
                // after turning.
                decisionResult = new RotationBattleActionDeciderResult()
                {
                    ActionType = BattleActionType.PlayerAttackMMA,
                    Rotation = rotateToPlayer,
                    ResultCode = BattleActionDecisionResultCode.Decided
                };
                actionData = battleActions[BattleActionType.PlayerAttackMMA]
                    .MountAndGetFrames(entity, decisionResult);
            }

            return (decisionResult, actionData);
        }

        public override EnemyDeciderTypes EnemyDeciderType => EnemyDeciderTypes.FrankAttack;
    }
}
