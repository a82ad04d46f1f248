/*
 * Moves an entity along a navigation path to the decided position and then turns it to the decided
 * rotation, one battle tick at a time. MountAndGetFrames reads the
 * PositionBattleActionDeciderResult, asks NavMesh for a path from the motor's current position and
 * sizes the action in frames from the path length. Tick then consumes the returned
 * MovementBattleActionData, walking corner by corner and turning last, and sets Finished once the
 * facing matches.
 */
using System.Linq;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;
using UnityEngine.AI;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionMove : BattleAction
    {
        private const float MoveSpeed = 3f;
        private const float TurnSpeed = 360f;
        private static readonly int EntryStateHash = Animator.StringToHash("WalkBlend");

        private readonly BattleActionParameters _parameters;

        public BattleActionMove(MultipleConfig<BattleActionParameters> parameters)
        {
            // Single throws unless exactly one Move config exists.
            _parameters = parameters.Configs.Single(x => x.ActionType == ActionType);
        }

        public override BattleActionType ActionType => BattleActionType.Move;
        public override DeciderType DeciderType => DeciderType.Position;

        public override BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result)
        {
            var decision = (PositionBattleActionDeciderResult)result;
            var path = new NavMeshPath();
            // An empty corner list, as when no path is found, gives a length of 0 and turns the
            // action into a turn in place.
            NavMesh.CalculatePath(entity.KinematicCharacterMotor.TransientPosition, decision.Position, NavMesh.AllAreas, path);

            float length = 0f;
            for (int i = 1; i < path.corners.Length; i++)
                length += Vector3.Distance(path.corners[i - 1], path.corners[i]);

            // TotalFrames covers only the walk: a 6 unit path at MoveSpeed 3 takes 2 seconds, i.e.
            // 2 × TicksPerSecond frames rounded up, and the closing turn is not counted. Paths
            // shorter than 0.01 count as rotate only.
            return new MovementBattleActionData
            {
                Position = decision.Position,
                Rotation = decision.Rotation,
                Path = path,
                Corners = path.corners,
                IsRotateOnly = length < 0.01f,
                TotalFrames = Mathf.CeilToInt(length / MoveSpeed * BattleTimeline.TicksPerSecond)
            };
        }

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            var data = (MovementBattleActionData)battleActionData;
            var motor = entity.KinematicCharacterMotor;

            if (!data.WasStarted)
            {
                data.WasStarted = true;
                // The walk animation fades in over TransitionFrames ticks expressed in seconds, 6
                // × TickDelta with the Move config GameWorld registers.
                entity.animator.CrossFadeInFixedTime(_parameters.StateHash, _parameters.TransitionFrames * BattleTimeline.TickDelta);
            }

            data.CurrentFrame++;

            // Corners are visited in order; the first corner is the path start, so the first tick
            // normally only reaches it and advances the index.
            if (!data.IsRotateOnly && data.CurrentCornerIndex < data.Corners.Length)
            {
                var target = data.Corners[data.CurrentCornerIndex];
                var position = Vector3.MoveTowards(motor.TransientPosition, target, MoveSpeed * tickDelta);
                var direction = target - motor.TransientPosition;
                // Height is dropped so the entity faces along the ground, and a zero direction
                // keeps the current rotation because LookRotation needs a non-zero vector.
                direction.y = 0f;
                var rotation = direction.sqrMagnitude > 0f
                    ? Quaternion.LookRotation(direction, Vector3.up)
                    : motor.TransientRotation;
                motor.SetPositionAndRotation(position, rotation);
                // The exact comparison holds because MoveTowards returns the target itself once
                // the remaining distance fits within one step.
                if (position == target)
                    data.CurrentCornerIndex++;
                return;
            }

            // After the last corner, or at once when rotate only, the entity turns at 360 degrees
            // per second, so a 180 degree turn takes half a second of ticks.
            var turned = Quaternion.RotateTowards(motor.TransientRotation, data.Rotation, TurnSpeed * tickDelta);
            motor.SetRotation(turned);
            if (turned == data.Rotation)
            {
                // The Animator goes back to the WalkBlend state from its start on layer 0 before
                // the action is marked finished.
                entity.animator.Play(EntryStateHash, 0, 0f);
                data.Finished = true;
            }
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result)
        {
        }
    }
}
